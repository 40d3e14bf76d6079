/*
 * Keeps the dog's food as a bar fraction times the upgraded maximum, restored from and saved to
 * DBController key 700 with a timestamp. AddFood applies gains and buff-scaled losses, can stop
 * losses at a low boundary, starts the food tutorial, and glows and animates below a quarter.
 * GetValueForFoodLost gives the cost per tick for the current movement state, with digging scaled
 * by depth. On resume from pause, up to one point is taken for the time away.
 */
using UnityEngine;
using System;
using GalmeVel.AsingBuffs;

/// <summary>
/// Главный класс еды
/// </summary>
public class FoodController : Singleton<FoodController>
{
    [Serializable]
    private class SerializedFood
    {
        [SerializeField]
        public float Value = 1f;

        [SerializeField]
        public DateTime SaveTime = DateTime.UtcNow;
    }

	public CircleBarBehaviour Bar;

    public UpgradeWindowPanel Upgrader;

    public SleepController SleepController;

    private const int FOOD_U_KEY_ID  = 3;

    private DBParametrData data;

    /// <summary>
    /// Bar fraction below which losses are blocked when AddFood is called with ignoreboundary
    /// false.
    /// </summary>
    public float boundaryValue = 0.05f;

    public float homeEatPrice = 100f;

    /// <summary>
    /// Per-second costs by state; GetValueForFoodLost divides them by frequency.
    /// </summary>
    public float idleK = 0.7f;

    public float runK = 1;

    public float digK = 2;

    public float climbK = 1.5f;

    public float frequency = 2;

    /// <summary>
    /// Multiplies every change, gains included; at zero no change has any effect.
    /// </summary>
    public float debugModify;

    public DogBehaviour dogBehaviour;

    public DeathContoller deathContoller;

    /// <summary>
    /// Dig cost multiplier for each 10 units of depth. Example: depth 35 uses index 3, which is
    /// 3.6; depth 90 or more uses the last.
    /// </summary>
    private float[] foodDegreesByPosition = new float[]
    {
        1.5f, 2f, 2.7f, 3.6f, 4.7f, 6.3f, 8.4f, 11.2f, 15f
    };

    public FoodController()
    {
        FoodController.instance = this;
    }
    public float Value
    {
		get
        {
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
        this.Upgrader.Load(FOOD_U_KEY_ID);

        DBParametrData data =
            DBController.instance.GetParamData(700);

        if (data != null)
        {
            SetFood(data.FloatValue, true);
        }
        else
        {
            SetFood(this.Upgrader.GetMaxValue(), true);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            DBParametrData data =
            DBController.instance.GetParamData(700);

            // A saved value of exactly 1 is skipped. Otherwise one point is taken per minute since
            // the save, capped at 1; example: 30 seconds away removes 0.5. The boundary check
            // stops this when food is already low.
            if (data != null)
            {
                if (data.FloatValue == 1)
                {
                    return;
                }
                TimeSpan span = DateTime.UtcNow - data.DateTimeValue;

                float totalMin = (float)span.TotalSeconds / 60;

                float minuses =  Mathf.Min(1f ,totalMin);

                AddFood(-minuses, false, true);
                            
            }
        }
    }

    public void Save()
    {
        if (this.data == null)
        {
            this.data = DBController.instance.GetParamData(700);
        }

        if (this.data == null)
        {
            this.data = new DBParametrData(700);
        }
        this.data.FloatValue = this.Value;

        this.data.DateTimeValue = DateTime.UtcNow;

        DBController.instance.AddObject<DBParametrData>(data);

        this.Upgrader.Save();
    }

    public void SetFood(float value, bool instant)
    {
        this.Bar.SetValue(value / Upgrader.GetMaxValue(), instant);

        this.Bar.Glow(Bar.Value < 0.1f);
    }

    public void AddFood(float value, bool ignoreboundary = true, bool withAnim = true)
    {
        // Losses are dropped while any window is open, then scaled by the buff factor before
        // debugModify is applied.
        if (value < 0 && InterfaceController.instance.IsAnyWindowsOpened())
        {
            return;
        }

        if (value < 0)
        {
            value *= BuffController.Instance.GetDogFoodDegrees();
        }
       
        value *= debugModify;
        float summ = this.Value;

        float max = Upgrader.GetMaxValue();

        // With ignoreboundary false a loss is refused while the bar is already under
        // boundaryValue.
        if (!ignoreboundary && this.Bar.Value < boundaryValue && value < 0)
        {
            return;
        }
        
        summ += value;

        if (summ / Upgrader.GetMaxValue() < 0.15f && IngameTutorial.GetKey(IngameTutorialTypes.FOOD) == TutorialState.BeforeComplete)
        {
            IngameTutorial.StartTutorial(IngameTutorialTypes.FOOD);
        }

        if (!ignoreboundary && this.Bar.Value < boundaryValue )
        {
            summ = boundaryValue * max;
        }

        bool startSleep = summ / max < 0.25f 
                          && summ > 0 
                          && SleepController.instance != null
                          && !SleepController.instance.IsSleeping;


        // Glows below a quarter of the maximum.
        Bar.Glow(summ / max < 0.25f);

        if (summ / max < 0.25f && withAnim)
        {
            StatsController.instance.ShowFoodAnim(false);
        }

        if (summ < 0)
        {
            Bar.SetValue(0, startSleep);
        }
        else
        {
            // Capped at a full bar.
            Bar.SetValue(Mathf.Min(1f, summ / max), false, startSleep);
        }

        if (SlowDogController.instance != null)
        {
            SlowDogController.instance.Check();
        }
    }

    /// <summary>
    /// Up to one min
    /// </summary>
    public float GetValueForFoodLost()
    {
        // No food is used while sleeping.
        if (SleepController.IsSleeping)
        {
            return 0;
        }

        switch (dogBehaviour.state)
        {
            case MovementState.Dig:
                return GetDigK()/frequency;
            case MovementState.Run:
                // A slowed dog running uses 0.6 of the run cost.
                if (SlowDogController.IsSlowDog())
                {
                    return (runK * 0.6f) / frequency;
                }
                return runK / frequency;
            case MovementState.Climb:
                // Climbing cost comes from DogBehaviour and is not divided by frequency.
                return dogBehaviour.GetClimbFood() * 0.25f;
            default:
                return idleK / frequency;
        }
    }

    // Зависимость от глубины для копания
    private float GetDigK()
    {
        // Depth is taken from the dig target when there is one, else from the dog; Mathf.Max keeps
        // the factor at least 1.
        if (dogBehaviour._digObject != null)
        {
            return Mathf.Max(1, foodDegreesByPosition[Math.Min((int)(Mathf.Abs(dogBehaviour._digObject.Position.y) / 10), foodDegreesByPosition.Length - 1)]);
        }

        return Mathf.Max(1,foodDegreesByPosition[Math.Min((int)(Mathf.Abs(dogBehaviour.transform.position.y) / 10), foodDegreesByPosition.Length - 1)]);
    }

    private void OnUpgradeFood()
    {
        this.SetFood(this.Upgrader.GetMaxValue(), true);
    }

    void OnEnable()
    {
        this.Upgrader.OnUpgrade += this.OnUpgradeFood;
    }

    void OnDisable()
    {
        this.Upgrader.OnUpgrade -= this.OnUpgradeFood;
    }

    public void NewSave()
    {
        // Same as Save.
        Save();
    }

    public void Load()
    {
        DBParametrData data = DBController.instance.GetParamData(700);

        if (data != null)
        {
            // Restores the saved value without any adjustment for time away.
            SetFood(data.FloatValue, true);
        }
    }

    public bool IsUnderBoundaryValue(bool forSlowDog)
    {
        // With forSlowDog only an empty bar counts as low; otherwise 10 percent or less.
        if (forSlowDog)
        {
            return Bar.Value <= 0;
        }

        return Bar.Value <= 0.1f;
    }
}
