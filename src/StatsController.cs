/*
 * Shows the pop-up animations for stat changes (damage, food, HP, energy, scare, enemy, bag) and
 * throttles them with one shared Cooldown that Update counts down. Each Show method returns early
 * while the player is dead or Cooldown is above zero, and several also return while sleeping. Each
 * stat has two animators, and one is chosen per call; bag animators come from a pool that grows
 * when needed. ChoiseShowAnim picks one of several simultaneous stats by rotating on from the last
 * one shown, gated by its own FoodDamageCooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatsController : MonoBehaviour
{
    [Flags]
    public enum AtTheSameTimeStats
    {
        ENERGY = 1 << 0,
        HP = 1 << 1,
        FOOD = 1 << 2,
    }

    /// <summary>
    /// Set in Awake; the last instance to wake wins.
    /// </summary>
    public static StatsController instance;

    public float DamageCooldownMax;

    public float UniversalStatsCooldownMax;
    public float ScareCooldownMax;

    /// <summary>
    /// Measured in seconds and shared by all pop-ups. A shown animation blocks every other one for
    /// 1 second (enemy, food) or 3 seconds (the rest).
    /// </summary>
    private float Cooldown;
    private float FoodDamageCooldown;
    public Animator damageAnimFirst;
    public Animator damageAnimSecond;

    public Animator hpAnimFirst;
    public Animator hpAnimSecond;

    public Animator foodAnimFirst;
    public Animator foodAnimSecond;

    public Animator EnergyAnimFirst;
    public Animator EnergyAnimSecond;

    public Animator ScareAnimFirst;
    public Animator ScareAnimSecond;

    public Animator EnemyAnimFirst;
    public Animator EnemyAnimSecond;

    public List<Animator> BagAnimlist;

    public GameObject damageAnimRed;

    public bool logUpdate;

    /// <summary>
    /// Holds the bit index of the last stat shown by flag: 0 for energy, 1 for damage on HP, 2 for
    /// food, and -1 before any.
    /// </summary>
    private int currentParamAnim = -1;
    private DateTime lastBagTime = DateTime.MinValue;

    public void ShowEnemyStatAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;

        if (SleepController.Instance.IsSleeping)
            return;

        if (Cooldown > 0f)
            return;

        Cooldown = 1f;

        SoundsController.instance.PlaySoundUI(SoundsController.instance.GetRandomSoundType(AudioTypes.DOG_REACTION_1,
            AudioTypes.DOG_REACTION_2, AudioTypes.DOG_REACTION_3, AudioTypes.DOG_REACTION_4), 0f);

        // If the first animator is still active, the second one is used, so a new pop-up can start
        // while the previous one plays.
        Animator a = EnemyAnimFirst.gameObject.activeInHierarchy ? EnemyAnimSecond : EnemyAnimFirst;
        a.gameObject.SetActive(true);

        a.Play("universalStatUp");
    }

    /// <summary>
    /// Returns true only when the damage animation was actually shown.
    /// </summary>
    public bool ShowDamageStatAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return false;

        if (Cooldown > 0f)
            return false;

        // The fear sound plays only while health is above zero.
        if (HealthController.Instance._Value > 0)
            SoundsController.instance.PlayDamageFear();

        damageAnimRed.gameObject.SetActive(true);
        VibroController.Vibro();
        Cooldown = 3f;
        Animator a = damageAnimFirst.gameObject.activeInHierarchy ? damageAnimSecond : damageAnimFirst;
        a.gameObject.SetActive(true);

        a.Play("DamageStatAnim");

        // Records the HP bit so that ChoiseShowAnim starts its next search after it.
        currentParamAnim = 1;

        return true;
    }

    public bool ShowFoodAnim(bool showForce)
    {
        if (!DeathContoller.Instance.IsAlive)
            return false;

        if (Cooldown > 0f)
            return false;

        if (SleepController.Instance.IsSleeping)
            return false;

        Cooldown = 1f;
        Animator a = foodAnimFirst.gameObject.activeInHierarchy ? foodAnimFirst : foodAnimSecond;
        a.gameObject.SetActive(true);

        a.Play("universalStatUp");
        currentParamAnim = 2;

        return true;
    }

    public void ShowHPAnim(bool showForce)
    {
        if (!DeathContoller.Instance.IsAlive)
            return;

        if (Cooldown > 0f)
            return;

        Cooldown = 3f;

        Animator a = hpAnimFirst.gameObject.activeInHierarchy ? hpAnimFirst : hpAnimSecond;
        a.gameObject.SetActive(true);

        a.Play("universalStatUp");
    }

    public void ShowEnergyAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;

        if (Cooldown > 0f)
            return;

        Cooldown = 3f;

        Animator a = EnergyAnimFirst.gameObject.activeInHierarchy ? EnergyAnimFirst : EnergyAnimSecond;
        a.gameObject.SetActive(true);

        a.Play("universalStatUp");
        currentParamAnim = 0;
    }

    public void ShowScareAnim()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;

        if (SleepController.Instance.IsSleeping)
            return;

        if (Cooldown > 0f)
            return;

        Cooldown = 3f;

        Animator a = ScareAnimFirst.gameObject.activeInHierarchy ? ScareAnimFirst : ScareAnimSecond;
        a.gameObject.SetActive(true);
        a.Play("ScareStatAnim");
    }

    public void ShowBag()
    {
        if (!DeathContoller.Instance.IsAlive)
            return;

        if (SleepController.Instance.IsSleeping)
            return;

        if (Cooldown > 0f)
            return;

        Cooldown = 3f;
        Animator a = GetBagAnimator();
        a.gameObject.SetActive(true);
        a.Play("ScareStatAnim");

        lastBagTime = DateTime.UtcNow;
    }

    private Animator GetBagAnimator()
    {
        // An inactive animator from the pool is reused before any new one is made.
        Animator b = BagAnimlist.FirstOrDefault(animator => !animator.gameObject.activeInHierarchy);
        if (b != null)
            return b;
        // A new animator is cloned from the first pool entry under the same parent, so BagAnimlist
        // needs at least one entry.
        b = Instantiate(BagAnimlist.FirstOrDefault().gameObject).GetComponent<Animator>();
        b.transform.SetParent(BagAnimlist.FirstOrDefault().transform.parent);
        BagAnimlist.Add(b);
        return b;
    }

    private void Update()
    {
        if (Cooldown > 0f)
        {
            Cooldown -= Time.deltaTime;
            // Clamping to zero lets the "> 0" checks release as soon as the time has passed.
            if (Cooldown < 0f)
                Cooldown = 0f;
        }

        if (FoodDamageCooldown > 0f)
        {
            FoodDamageCooldown -= Time.deltaTime;
            if (FoodDamageCooldown < 0f)
                FoodDamageCooldown = 0f;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void ChoiseShowAnim(AtTheSameTimeStats currentAnimations)
    {
        if (FoodDamageCooldown > 0f)
            return;

        int i = 0;
        // The loop checks the three bits starting after the last one shown and wraps them into
        // 0..2. With currentParamAnim = 1, j runs 2, 3, 4 and i becomes 2, 0, 1, which checks
        // FOOD, ENERGY, then HP. With -1, it checks ENERGY, HP, FOOD.
        for (int j = currentParamAnim + 1; j < currentParamAnim + 4; j++)
        {
            i = j;
            if (i < 0)
                i = 0;
            if (i > 2)
                i = i - 3;
            AtTheSameTimeStats atTheSameTime = GetEnum(1 << i);
            // The first flag found set is shown and the search stops.
            if ((currentAnimations & atTheSameTime) == atTheSameTime)
            {
                ShowAnim(atTheSameTime);
                return;
            }
        }
    }

    private void ShowAnim(AtTheSameTimeStats currentAnim)
    {
        switch (currentAnim)
        {
            case AtTheSameTimeStats.FOOD:
                ShowFoodAnim(false);
                break;
            case AtTheSameTimeStats.HP:
                ShowDamageStatAnim();
                break;
            case AtTheSameTimeStats.ENERGY:
                ShowEnergyAnim();
                break;
        }
        // The 3-second gate is set even when the chosen Show call was refused by Cooldown.
        FoodDamageCooldown = 3f;
    }

    private AtTheSameTimeStats GetEnum(int i)
    {
        // The values 1, 2 and 4 map to ENERGY, HP and FOOD.
        return (AtTheSameTimeStats)Enum.ToObject(typeof(AtTheSameTimeStats), i);
    }
}
