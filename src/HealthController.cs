/*
 * Keeps the player's health as a fraction on a circle bar, and the absolute value is that fraction
 * times the upgrader's current maximum. Awake loads the health upgrade, restores the saved value
 * from parameter 800 or starts full, then starts an endless regeneration coroutine. AddHealth
 * applies every change, including timed regeneration, blast and fall-related damage. It ignores
 * damage while the player is sleeping or a window is open, and calls for death at zero. Save
 * writes the absolute value back under parameter 800 along with the upgrader state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealthController : Singleton<HealthController>, Healthable
{
    public CircleBarBehaviour Bar; //Ссылка на ХП бар, находящийся на канвасе
    public UpgradeWindowPanel Upgrader; ///Ссылка на апгрейдер для апгрейда ХП
    private const int HEALTH_U_KEY_ID = 4; ///ID ключа для апгрейдов в PlayerPrefs


    #region Урон за высоту
    public int[] FallDamageForCells;
    #endregion
	public DamageAnimation damageAnimation;
    private DBParametrData data;



    public HealthController()
    {
        Singleton<HealthController>.Instance = this;
    }
    
    /// <summary>
    /// Absolute health derived from the bar. For example, a bar at 0.5 with a maximum of 200 gives
    /// 100.
    /// </summary>
    public float _Value { get { return Bar.Value * Upgrader.GetMaxValue(); } }

    private void Awake()
    {
        if(Bar == null)
            throw new System.NullReferenceException("Bar");
        if(Upgrader == null)
            throw new System.NullReferenceException("Upgrader");
        // The upgrader must be loaded before SetHealth, because SetHealth divides by the
        // upgrader's maximum.
        Upgrader.Load(HEALTH_U_KEY_ID);
        var data = DBController.Instance.GetParamData(800);
        if (data == null)
        {
            // With no saved record, the player starts at full health.
            SetHealth(Upgrader.GetMaxValue(), true);
        }
        else
        {
            SetHealth(data.FloatValue, true);
        }

        StartCoroutine(HealthTimer());
    }

    IEnumerator HealthTimer()
    {
        // The rates are per-second percentages, split per tick. With frequency 2, a tick comes
        // every 0.5 s and hpPlusOnGround 4 adds 2 percent per tick. The rates are read once here,
        // so changing the fields later has no effect on a running timer.
        var waitTime = 1f / frequency;
        var hpPlusOnGround = this.hpPlusOnGround / frequency;
        var hpPlusUnderGround = this.hpPlusUnderGround / frequency;
        var hpPlusInHouse = this.hpPlusInHouse / frequency;

        while (true)
        {
            yield return new WaitForSeconds(waitTime);
            // Only a living player regenerates. Sleeping in a house takes priority over position,
            // and a y above 0.8 counts as being on the ground.
            if (DeathContoller.Instance.IsAlive)
            {
                if(SleepController.Instance.IsSleepingHouse)
                    AddHealthPercent(hpPlusInHouse);
                else if (PlayerController.Instance.transform.position.y > 0.8f)
                    AddHealthPercent(hpPlusOnGround);
                else 
                    AddHealthPercent(hpPlusUnderGround);
            }
        }
    }

    public void Save()
    {
        // The record is looked up once and cached. It is created only when the database has none
        // under key 800.
        if (data == null)
        {
            data = DBController.Instance.GetParamData(800);
        }
        if (data == null)
        {
            data = new DBParametrData(800);
            data.FloatValue = _Value;
            DBController.Instance.AddObject<DBParametrData>(data);
        }
        else
        {
            data.FloatValue = _Value;
            DBController.Instance.AddObject<DBParametrData>(data);
        }
        Upgrader.Save();
    }

    /// <summary>
    /// Установка ХП
    /// </summary>
    /// <param name="value">Фактическое его значение</param>
    /// <param name="instant">Мгновенно, или с анимацией</param>
    public void SetHealth(float value, bool instant)
    {
        // The bar stores a fraction. For example, value 150 with a maximum of 200 sets 0.75.
        Bar.SetValue(value / Upgrader.GetMaxValue(), instant);
        Bar.Glow(Bar.Value < 0.1f);
    }

	public float healthDecreaseFromSmallExplode = 100;
	public float healthDecreaseFromBigExplode = 200;


	public void AddHealthPercent(float value)
	{
        // The value is a percent of the maximum. For example, a maximum of 200 and value 2 add 4
        // points.
        AddHealth(Upgrader.GetMaxValue() / 100 * value);
	}

    public bool AddHealth(float value, bool withAnim = true)
    {
        // Damage is refused, returning false, while sleeping, in the energy sleeping mode or with
        // any window open. Healing always goes through.
        if (value < 0 && (SleepController.Instance.IsSleeping || EnergyController.Instance.IsSleepingMode() || InterfaceController.instance.IsAnyWindowsOpened()))
            return false;
        var fact = _Value;
        fact += value;
        var max = Upgrader.GetMaxValue();

        // The effect shows only when the result is under 10% of the maximum but the player is
        // still alive.
        var showEffect = fact / max < 0.1f && fact > 0;

        // Reaching zero or below empties the bar and triggers death. Otherwise healing past the
        // maximum is capped at a full bar.
        if (fact <= 0)
        {
            Bar.SetValue(0, false, showEffect);
            DeathContoller.Instance.Die();
        }
        else
        {         
                Bar.SetValue(Mathf.Min(1, fact / max), false, showEffect);
            
        }

        Bar.Glow(Bar.Value < 0.1f);
        if (value < 0 && ((SleepController.Instance != null && SleepController.Instance.IsSleeping)
        || (InterfaceController.instance != null && InterfaceController.instance.IsAnyWindowsOpened())))
            return true;
        // The damage animation plays only for negative changes, and only if the caller allows it.
        if (value < 0 && withAnim)
        {
            StatsController.instance.ShowDamageStatAnim();
        }
        if (SlowDogController.instance != null)
        {
            SlowDogController.instance.Check();
        }
        return true;
    }

    public float healthDecreaseIfHungrey = 1;

    #region Events
    void OnUpgradeHealth()
    {
        // An upgrade refills health to the new maximum.
        SetHealth(Upgrader.GetMaxValue(), true);
    }
    #endregion

    private void OnEnable()
    {
        // This subscription is paired with the removal in OnDisable, so a disabled object gets no
        // upgrade calls.
        Upgrader.OnUpgrade += OnUpgradeHealth;

    }

    private void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeHealth;

    }

    public void NewSave()
    {
        Save();
    }

    /// <summary>
    /// Sets the health saved under key 800, if any.
    /// </summary>
    public void Load()
    {
        var data = DBController.Instance.GetParamData(800);
        if (data != null)
        {
            SetHealth(data.FloatValue, true);
        }
    }


    public bool IsUnderBoundaryValue()
    {
        // The check is inclusive at 10%, while the glow uses a strict less-than.
        return Bar.Value <= 0.1f;
    }
    #region Damages

    public float hpPlusOnGround = 4;
    public float hpPlusUnderGround = 1;
    public float hpPlusInHouse = 8;
    public float healthDecreaseForBoostFlyStop = 40;
    public float frequency = 2f;

    public void DamageForBoostFlyStop()
    {
        // The fall-stop damage applies only when the buff controller allows it.
        if (BuffController.Instance.CanDamageByStopFly())
            AddHealth(-healthDecreaseForBoostFlyStop);
    }
    #endregion



    //0-9-10-13-15-19-23-28-35
    public static float[] DAMAGE_FOR_FEARDIG = new float[] { 0, 9, 10, 13, 15, 19, 23, 28, 35 };


    /// <summary>
    /// Sign of depth is ignored; each 10 cells pick the next entry, e.g. depth -34 gives index 3,
    /// damage 13. Depth 90 or more takes the table's last entry.
    /// </summary>
    public static float GetDamageForFearDig(int depth)
    {
        depth = Mathf.Abs(depth);
        return DAMAGE_FOR_FEARDIG[System.Math.Min(depth / 10, DAMAGE_FOR_FEARDIG.Length - 1)];
    }

    public void AddHealth(float value)
    {
        AddHealth(value, true);
    }
}
