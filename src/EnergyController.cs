/*
 * Keeps the dog's energy as a bar fraction times the upgraded maximum, restores it from
 * DBController in Awake, and applies changes through AddEnergy. AddEnergy drops losses during
 * unlimited energy, loading or open windows, blocks all changes during comics, and can start
 * blocked sleep and the sleep tutorial. Unlimited energy is a finish time or a permanent flag;
 * LateUpdate recomputes IsUnlimEnergyEnabled every frame and raises OnUnlimEnergyChange when it
 * flips. Save writes energy with a timestamp, the unlimited state and the one-time bonus flag, and
 * Load adds one point per minute since that timestamp.
 */
using UnityEngine;
using System;
using GalmeVel.AsingBuffs;

public class EnergyController : Singleton<EnergyController>
{
    /// <summary>
    /// Raised from LateUpdate with the new state each time unlimited energy turns on or off.
    /// </summary>
    public static Action<bool> OnUnlimEnergyChange;

	public CircleBarBehaviour Bar;

    public UpgradeWindowPanel Upgrader;

    public SleepController sleepController;

    public DogBehaviour dogBehaviour;

    public SleepTimer timer;

    private DBParametrData unlimData;

    private DBParametrData bonusData;

    /// <summary>
    /// Loss per second while awake; GetSecondsForTimer divides it by frequency to get a per-tick
    /// amount.
    /// </summary>
    public float lostEnergyPerSecond = 0.01f; // В минуту поинты за секунды   

    public float lostEnergyDigPerSecond = 1f;

    /// <summary>
    /// Ticks per second; dividing a per-second rate by it gives the amount for one tick.
    /// </summary>
    public float frequency = 2;

    /// <summary>
    /// Added once in Awake after saved energy is restored, then cleared; ignored when no saved
    /// record exists.
    /// </summary>
    public float AddEnergyInNextTimerIteration = 0;

    private const int ENERGY_U_KEY_ID = 2;

    /// <summary>
    /// Becomes true once Awake has set the initial energy.
    /// </summary>
    public bool loaded;

    public static bool IsUnlimEnergyEnabled { get; private set; }    

    public DeathContoller deathController;

	private DBParametrData data;

    /// <summary>
    /// In-memory unlimited state; needSave marks it for writing on the next Save.
    /// </summary>
    private UnlimEnergyDataEntry unlimEnergyDataEntry = new UnlimEnergyDataEntry();

    /// <summary>
    /// Last state reported through OnUnlimEnergyChange. It starts false, so an unlimited state that
    /// is already active is announced on the first LateUpdate.
    /// </summary>
    private bool unlimEnergyPreValue;

    /// <summary>
    /// Marks bonusData for writing on the next Save.
    /// </summary>
    private bool bonusSave;

    /// <summary>
    /// Bar fraction at or below which IsUnderBoundaryValue(false) is true.
    /// </summary>
    public float _boundaryValue = 0.1f;

    public float testEnergymodify = 1f;

    public bool IsUnderBoundaryValue(bool forSLow)
    {
        if (forSLow)
        {
            // Both limits compare the bar fraction, not absolute energy.
            return Bar.Value <= 0.01f;
        }

        return Bar.Value <= _boundaryValue;
    }

    public bool IsSleepingMode()
    {
        return IsUnderBoundaryValue(forSLow: true);
    }

    public EnergyController()
    {
        EnergyController.instance = this;
    }

    public float Value
    {
		get
        {
			// Example: bar 0.5 and maximum 100 give 50.
			return this.Bar.Value * this.Upgrader.GetMaxValue();
		}
    }

    void Awake()
    {
		if (this.Bar == null)
        {
			throw new NullReferenceException("Bar");
		}

        if (this.Upgrader == null)
        {
            throw new NullReferenceException("Upgrader");
        }

        // Загрузка улучшалки
        this.Upgrader.Load(ENERGY_U_KEY_ID);             

        this.data = DBController.instance.GetParamData(600);

        bonusData = DBController.instance.GetParamData(650);

        // On a first run the bonus is available and marked for saving.
        if (bonusData == null)
        {
            bonusData = new DBParametrData(650);
            bonusData.BoolValue = true;
            bonusSave = true;
        }

        unlimData = DBController.instance.GetParamData(4400);

        if (unlimData != null)
        {
            unlimEnergyDataEntry.finishDate = unlimData.DateTimeValue;
            unlimEnergyDataEntry.isMaxUnlimNow = unlimData.BoolValue;
        }

        // Without saved energy the bar starts full.
        if (data == null)
        {
            SetEnergy(this.Upgrader.GetMaxValue(), true);
            loaded = true;
            return;
        } 
        
        SetEnergy(data.FloatValue, true);
        if (AddEnergyInNextTimerIteration != 0)
        {
            AddEnergy(AddEnergyInNextTimerIteration, false);
            AddEnergyInNextTimerIteration = 0;
        }
        loaded = true;

    }

    public void OnClicBonusButton()
    {
    }

    private static float FULL_RES_TIME = 7200f;

    /// <summary>
    /// 15 / 7200, about 0.00208 energy per second while sleeping.
    /// </summary>
    public static float RES_IN_SEC = 15 / FULL_RES_TIME;

    /// <summary>
    /// While sleeping the gain is RES_IN_SEC per second. Digging loses lostEnergyDigPerSecond, and
    /// otherwise it loses lostEnergyPerSecond, times 0.6 when energy, food or health is low. The
    /// result is the missing energy divided by that per-second rate. Example: maximum 100, value
    /// 40, sleeping: 60 / 0.00208 gives 28800 seconds. A loss rate gives a negative result.
    /// </summary>
    public float GetSecondsForTimer()
    {
            float lost = lostEnergyPerSecond / frequency;

            float resInSec = sleepController.IsSleeping ? 
                                (sleepController.IsSleepingHouse ? RES_IN_SEC / frequency : 
                                        (PlayerController.instance.transform.position.y > 0.8 ? RES_IN_SEC / frequency 
                                            : RES_IN_SEC / frequency)) :
                                (dogBehaviour.state == MovementState.Dig ? -lostEnergyDigPerSecond / frequency :
                                                             EnergyController.instance.IsUnderBoundaryValue(true) 
                                                             || FoodController.instance.IsUnderBoundaryValue(true) 
                                                             || HealthController.instance.IsUnderBoundaryValue() ?
                                                                -lost * 0.6f : -lost);
         return ( Upgrader.GetMaxValue() - Value) / (resInSec * frequency);
    }

    public void Save()
    {
        if (this.data == null)
        {
            this.data = DBController.instance.GetParamData(600);
        }

        // A new unlimited record sets needSave, so the current state is written below.
        if (unlimData == null)
        {
            unlimData = DBController.instance.GetParamData(4400);
        }

        if (unlimData  == null)
        {
            unlimData = new DBParametrData(4400);
            unlimEnergyDataEntry.needSave = true;
        }

        if (bonusSave)
        {
            bonusSave = false;
            DBController.instance.AddObject<DBParametrData>(bonusData);
        }
           
        if (unlimEnergyDataEntry.needSave)
        {
            unlimEnergyDataEntry.needSave = false;
            unlimData.BoolValue = unlimEnergyDataEntry.isMaxUnlimNow;
            unlimData.DateTimeValue = unlimEnergyDataEntry.finishDate;

            DBController.instance.AddObject<DBParametrData>(unlimData);               
        }

        if(data == null)
        {
            this.data = new DBParametrData(600);
            this.data.FloatValue = this.Value;
            // The timestamp is what Load measures time away from.
            this.data.DateTimeValue = DateTime.UtcNow;

            DBController.instance.AddObject<DBParametrData>(data);
        }        
        else
        {       
            data.FloatValue = this.Value;
            this.data.DateTimeValue = DateTime.UtcNow;

            DBController.instance.AddObject<DBParametrData>(data);
        }
        this.Upgrader.Save();
    }

    public void SetEnergy(float value, bool instant)
    {
		// Converts absolute energy into the bar's fraction; the bar glows below 10 percent.
		this.Bar.SetValue(value / Upgrader.GetMaxValue(), instant);

		this.Bar.Glow(Bar.Value < 0.1f);
	}

    void LateUpdate()
    {        
        // Unlimited while the permanent flag is set or the finish time is still ahead.
        IsUnlimEnergyEnabled = unlimEnergyDataEntry.isMaxUnlimNow || unlimEnergyDataEntry.finishDate > DateTime.UtcNow;       

        if (IsUnlimEnergyEnabled != unlimEnergyPreValue)
        {
            if (OnUnlimEnergyChange != null)
            {
                OnUnlimEnergyChange(IsUnlimEnergyEnabled);
            }
            unlimEnergyPreValue = IsUnlimEnergyEnabled;
        }
    }

    /// <summary>
    /// Add value of energy
    /// </summary>
    /// <param name="value"></param>
    /// <param name="moreThenLimit">Если больше 100</param>
    public void AddEnergy(float value, bool moreThenLimit)
    {
        // Losses are dropped during unlimited energy, loading or open windows; comics block gains
        // too.
        if (value <0 && EnergyController.IsUnlimEnergyEnabled)
        {
            return;
        }

        if (ComicsController.instance != null && 
            ComicsController.instance.IsComicsActive())
        {
            return;
        }


        if (LoadingScreen.IS_LOADING_NOW && value<0)
        {
            return;
        }
        if (value < 0 && InterfaceController.instance.IsAnyWindowsOpened())
        {
            return;
        }

        float summ = this.Value;

        float max = Upgrader.GetMaxValue();

        // Without moreThenLimit a gain is clipped to the maximum. Example: 90 plus 20 with maximum
        // 100 adds only 10. Losses are not clipped here; a sum at or below zero empties the bar.
        if (!moreThenLimit)
        {
            if (summ + value > Upgrader.GetMaxValue() && value > 0)
            {
                value = max - summ;
            }
        }

        summ += value;

        if (summ / Upgrader.GetMaxValue() < 0.15f && IngameTutorial.GetKey(IngameTutorialTypes.SLEEP) == TutorialState.BeforeComplete)
        {
            IngameTutorial.StartTutorial(IngameTutorialTypes.SLEEP);
        }

        // Glows only when a loss leaves the energy between 0 and 10 percent.
        bool glow = summ / max < 0.1f && summ > 0 && value < 0;

        Bar.Glow(summ / max < 0.1f && summ > 0 && value < 0);        

        if (summ <= 0)
        {
            Bar.SetValue(0, true);
        }
        else
        {
            Bar.SetValue(summ / max, false, glow);
        }

        // Empty energy starts blocked sleep unless the screen is held or AutoEatController
        // refuses.
        if (Value <= 0 && !TouchBehaviour.Instance.IsPressed && AutoEatController.instance.CanSlowSleep())
        {
            sleepController.StartBlockedSleep();
        }

        SlowDogController.instance.Check();
    }

    public void OnStateChange(MovementState state)
    {
        // Any movement state change wakes the dog and hides the sleep timer.
        sleepController.IsSleeping = false;
        timer.gameObject.SetActive(false);
    }

    private void OnUpgradeEnergy()
    {
        // An upgrade refills energy to the new maximum.
        this.SetEnergy(this.Upgrader.GetMaxValue(), true);
    }

    void OnEnable()
    {
        this.Upgrader.OnUpgrade += this.OnUpgradeEnergy;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        this.Upgrader.OnUpgrade -= this.OnUpgradeEnergy;
    }

    public void Load()
    {
        // Reads the saved record again rather than the field that Save keeps.
        DBParametrData data = DBController.instance.GetParamData(600);

        if (data != null)
        {
            TimeSpan t =
            DateTime.UtcNow - data.DateTimeValue;

            // Adds one point per minute away to the energy that Awake restored, capped at the
            // maximum. AddEnergy also clips the result. Example: 30 saved and 20 minutes away gives 50.
            float add = Mathf.Min(this.Upgrader.GetMaxValue(), (float)t.TotalSeconds / 60f);            

            AddEnergy(add, false);
        }        
    }

    public float GetHavenoEnergy()
    {
        return this.Upgrader.GetMaxValue() - this.Value;
    }

    public float GetPercentValue()
    {
        return this.Value / this.Upgrader.GetMaxValue() * 100;
    }

    /// <summary>
    /// While unlimited energy is active, a purchase extends the current finish date; otherwise it
    /// starts from now. Example: 3 days left plus WEEK leaves 10 days. MAX sets the permanent flag.
    /// Either way energy is refilled and the state is marked for saving.
    /// </summary>
    public void OnBuyUnlimEnergy(UnlimEnergyType type)
    {
        if (IsUnlimEnergyEnabled)
        {
            switch(type)
            {
                case UnlimEnergyType.WEEK:
                    unlimEnergyDataEntry.finishDate = unlimEnergyDataEntry.finishDate.AddDays(7);
                    break;
                case UnlimEnergyType.MONTH:
                    unlimEnergyDataEntry.finishDate = unlimEnergyDataEntry.finishDate.AddMonths(1);
                    break;
                case UnlimEnergyType.MAX:
                    unlimEnergyDataEntry.isMaxUnlimNow = true;
                    break;
            }

            unlimEnergyDataEntry.needSave = true;
        }
        else
        {
            switch (type)
            {
                case UnlimEnergyType.WEEK:
                    unlimEnergyDataEntry.finishDate = DateTime.UtcNow.AddDays(7);
                    break;
                case UnlimEnergyType.MONTH:
                    unlimEnergyDataEntry.finishDate = DateTime.UtcNow.AddMonths(1);
                    break;
                case UnlimEnergyType.MAX:
                    unlimEnergyDataEntry.isMaxUnlimNow = true;
                    break;
            }

            unlimEnergyDataEntry.needSave = true;
        }

        SetEnergy(Upgrader.GetMaxValue(), false);
    }

    /// <summary>
    /// Same as the typed overload, by a number of days.
    /// </summary>
    public void OnBuyUnlimEnergy(int days)
    {
        if (IsUnlimEnergyEnabled)
        {
            unlimEnergyDataEntry.finishDate = unlimEnergyDataEntry.finishDate.AddDays(days);
            unlimEnergyDataEntry.needSave = true;
        }
        else
        {            
            unlimEnergyDataEntry.finishDate = DateTime.UtcNow.AddDays(days);
            unlimEnergyDataEntry.needSave = true;
        }

        SetEnergy(Upgrader.GetMaxValue(), false);
    }

    public bool CanShowUnlimEnergyButton()
    {
       // Offered only when not unlimited and below a quarter of the maximum.
       return !IsUnlimEnergyEnabled &&
               Value / Upgrader.GetMaxValue() < 0.25f;

    }

    public bool CanGetBonus()
    {
        // Available while the bonus is unclaimed (no record or flag true) and energy is below a
        // quarter.
        return (bonusData == null || bonusData.BoolValue) &&  Value / Upgrader.GetMaxValue() < 0.25f;
    }

    public void OnAddBonus()
    {
        // Marks the bonus claimed; the next Save writes it.
        this.bonusData.BoolValue = false;
        this.bonusSave = true;
    }

    /// <summary>
    /// Removes 15 energy, subject to the same skips as any loss.
    /// </summary>
    public void TestEnergyZero()
    {
        AddEnergy(-15f, false);
    }

    public void TestEnergyClearUnlim()
    {
        // Turns unlimited energy off; LateUpdate then reports the change.
        if (this.unlimEnergyDataEntry != null)
        {
            this.unlimEnergyDataEntry.isMaxUnlimNow = false;
            this.unlimEnergyDataEntry.finishDate = DateTime.MinValue;
        }
    }
}
