/*
 * Owns the fear bar, which holds 1 minus the fear given to SetScare, so a full bar means calm.
 * Awake checks both references, loads the upgrade and starts a loop. Whenever the bar is under
 * 0.2, that loop vibrates, shows the fear tutorial and plays the bar animation. A second loop from
 * Start takes 1 health every 0.5 s while the bar is at or below 0.01. In that same state
 * GetDigDamage returns damage based on depth.
 */
using System.Collections;
using UnityEngine;

public class ScareController : Singleton<ScareController>
{
    const int SCARE_U_KEY = 6;
    public CircleBarBehaviour Bar;
    public UpgradeWindowPanel Upgrader;

    public ScareController()
    {
        Instance = this;
    }

    public void Awake()
    {
        // Missing inspector links fail here at startup rather than on first use.
        if (Bar == null) throw new System.NullReferenceException("Bar");
        if (Upgrader == null) throw new System.NullReferenceException("Upgrader");

        Upgrader.Load(SCARE_U_KEY);

        StartCoroutine(ScaleFear());
    }

    private void Start()
    {
        StartCoroutine(ScareTimer());
    }

    private IEnumerator ScaleFear()
    {
        while (true)
        {
            if (GetScare() < 0.2f)
            {
                // Vibration happens only while the bar is still above 0.01.
                if (CanDig())
                    VibroController.Vibro();

                if (IngameTutorial.instance != null)
                {
                    IngameTutorial.StartTutorial(IngameTutorialTypes.FEAR);
                }
                yield return StartCoroutine(Bar.ScaleOverTime());
                yield return new WaitForSeconds(1);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    public bool CanDig()
    {
        return Bar.Value > 0.01f;
    }

    public void SetScare(float value)
    {
        value = 1f - value;

        Bar.SetValue(value);
        Bar.Glow(value < 0.1f);
    }

    public float GetScare()
    {
        return Bar.Value;
    }

    void OnUpgradeScare()
    {
        // SetScare(1) empties the bar until PlayerController's 0.1 s check writes a new value.
        SetScare(1);
    }

    void OnEnable()
    {
        Upgrader.OnUpgrade += OnUpgradeScare;
    }

    void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeScare;
    }

    public void Save()
    {
        Upgrader.Save();
    }

    public float GetDigDamage(bool digDown)
    {
        if (CanDig())
        {
            // Enough courage left means digging costs no health.
            return 0;
        }

        var blockController = MapController.Instance.getBC(PlayerController.Instance.transform.position);
        if (blockController == null)
        {
            return 0f;
        }
        // Damage depends on the row of the block under the player.
        int y = (int) blockController.Position.y;
        return HealthController.GetDamageForFearDig(y);
    }

    private IEnumerator ScareTimer()
    {
        var hc = HealthController.Instance;
        while (true)
        {
            if (!CanDig())
            {
                hc.AddHealth(-1);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
