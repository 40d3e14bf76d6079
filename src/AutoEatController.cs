/*
 * Runs the dog's automatic meal at the kennel. While the dog is inside the kennel trigger,
 * standing still, alive, awake and undisturbed, Update fills a progress bar from the vegetable
 * controller's idle time and then starts the Eat coroutine. Eat buys one food portion per second
 * with money until the food bar nears full or the next portion cannot be paid. The flags
 * triggered, timerStarted, isEating, interfaceWaiting and showCloud carry state between Update,
 * the trigger callbacks and the event handlers. Opening a window, moving, dying or leaving the
 * kennel ends a meal, and several of these exits call CreateMisk to spawn the bowls.
 */
using UnityEngine;

using System.Collections;
using UnityEngine.Advertisements;

public class AutoEatController : Singleton<AutoEatController>
{
    public VegetableAutoSleepController vegetableAutoSleepController;
    public Collider2D kennelCollider;
    /// <summary>
    /// True from Eat's first step until the meal ends or is stopped; Update, CanSlowSleep and every
    /// stop path read it.
    /// </summary>
    [HideInInspector]
    public bool isEating = false;
    public DogAnimator DogAnimator;
    public DogBehaviour dogBehaviour;
    public DeathContoller deathController;
    public FoodController foodController;
    // The next portion's price, counted as Eat counts it, for the checks whether it can be paid.
    private int price
    {
        get
        {
            // Example with a max of 100: at 50 food the portion is 25 and costs 100; at 90 it is
            // 10 and costs 40; at 99 it is 1, raised to 4, and costs 16.
            float max = foodController.Upgrader.GetMaxValue();
            return (int)Mathf.Max(4, foodController.Value / max <= 0.75f ? max / 4 : max - foodController.Value) * 4;
        }
    }
    public SleepController sleepController;
    public ProgressBarController progressBar;
    public InterfaceController interfaceController;
    public MoneyController moneyController;
    public TouchBehaviour TouchBehaviour;

    /// <summary>
    /// Seconds of idle time needed before a meal starts; Update compares it, times 1000, with the
    /// vegetable controller's idle milliseconds.
    /// </summary>
    public float autoEatTimeout = 2.3f;
    public float autoEatValue = 0.01f;

    public AutoEatController()
    {
        Instance = this;
    }

    public float xOffsetLeft = -0.356f;
    public float xOffestRight = 0.38f;
    public float yOffset = -0.324f;

    /// <summary>
    /// Returns false whenever a meal could start or is under way: in the kennel with food
    /// affordable, while eating, while the FoodEnd animation plays, or while the eat timer is
    /// counting.
    /// </summary>
    public bool CanSlowSleep()
    {
        if (triggered && CanEat())
        {
            return false;
        }

        if (isEating)
        {
            return false;
        }
        if (DogAnimator.currentAnim == DogAnimations.FoodEnd)
        {
            return false;
        }
        return !timerStarted;
    }

    private void Awake()
    {
        Instance = this;
        isEating = false;

        Vector3 origin = kennelCollider.transform.position;
        kennelCollider.transform.position = Vector3.zero;
        kennelCollider.transform.position = origin;
    }
    /// <summary>
    /// Only a running meal is torn down, and the coroutine is stopped directly rather than through
    /// StopEat, so the progress bar and the idle animation are left as they are.
    /// </summary>
    public void OnDeath()
    {
        if (isEating)
        {
            StopAllCoroutines();
            isEating = false;
            CreateMisk();
        }
    }

    void OnEnable()
    {
        dogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;
        interfaceController.OnOpenWindow += InstanceOnOnOpenWindow;
        interfaceController.OnCloseWindow += InstanceOnOnCloseWindow;
        // Read once on enable so that a window already open blocks the timer; after that only the
        // open and close events change it.
        interfaceWaiting = interfaceController.IsAnyWindowsOpened();
    }

    void OnDisable()
    {
        dogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;
        interfaceController.OnOpenWindow -= InstanceOnOnOpenWindow;
        interfaceController.OnCloseWindow -= InstanceOnOnCloseWindow;
    }

    private void InstanceOnOnCloseWindow()
    {
        interfaceWaiting = false;
    }

    private void InstanceOnOnOpenWindow()
    {
        // An open window makes Update return early and ends a running meal at once.
        interfaceWaiting = true;

        if (isEating)
        {
            StopEat();
        }
    }

    /// <summary>
    /// Sets isEating before its first yield, so it is already true when StartCoroutine returns in
    /// Update. After the intro wait, each pass either stops, or pays for and adds one portion, and
    /// then waits 1 s. The first check comes about 2 s in, inside the 0.5 to 4 s window, so a meal
    /// that cannot go on still runs until the first pass after 4 s: short of money at 2 s, justFood
    /// is set, the loop passes again near 3 s and 4 s, then ends.
    /// </summary>
    IEnumerator Eat()
    {
        isEating = true;
        bool justFood = false;
        System.DateTime startTime = System.DateTime.UtcNow;
        SoundsController.instance.StopRunSound();
        DogAnimator.ShowAnimation(DogAnimations.FoodIsComing, delegate {
            DogAnimator.ShowAnimation(DogAnimations.EatIdle, true);
            SoundsController.instance.PlayRunSound(AudioTypes.DOG_EAT);
        }, DogAnimator.FlippedNow(), false);
        // Gives the FoodIsComing animation time to play before the first purchase check.
        yield return new WaitForSeconds(2f);
        while (true)
        {
            float bar = foodController.Bar.Value;
            // justFood is part of the test, so once it is set every later pass comes back here
            // until the time window closes.
            if (justFood || bar >= 0.95f || moneyController.CanBuy(price) == false)
            {
                // Stopping between 0.5 and 4 s after the start sets justFood instead, so the eat
                // animation keeps playing without further purchases until that window passes and
                // the meal ends.
                if ((System.DateTime.UtcNow - startTime).TotalSeconds > 0.5 
                    && (System.DateTime.UtcNow - startTime).TotalSeconds <= 4)
                {
                    justFood = true;
                }
                else
                {
                    // The no-gold cloud shows at most once per kennel visit, because showCloud is
                    // re-armed only on trigger exit. It shows only when the stop is not due to a
                    // full bar.
                    if (InterfaceController.instance.noGoldCloud != null && InterfaceController.instance.noGoldCloud.gameObject.activeSelf == false &&
                        showCloud == true && bar < 0.95f)
                    {
                        InterfaceController.instance.noGoldCloud.Show(true);
                        showCloud = false;
                    }
                    // This exit plays FoodEnd and goes idle when it finishes; unlike the exit
                    // after a purchase below, it does not call CreateMisk.
                    isEating = false;
                    AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.MISK_EAT, 1);
                    
                    dogBehaviour.dogAnimator.ShowAnimation(DogAnimations.FoodEnd, delegate 
                    {
                        DogAnimator.ShowIdle(DogAnimator.FlippedNow());
                    }, dogBehaviour.dogAnimator.FlippedNow(), false);
                    vegetableAutoSleepController.sleepAfterEat = true;
                    break;
                }
                
            }
            if (!justFood)
            {
                float increaseValue = 0f;
                // The portion's price, as the property price counts it for the checks.
                int price = 0;
                if (foodController.Value / foodController.Upgrader.GetMaxValue() <= 0.75f)
                {
                    increaseValue = foodController.Upgrader.GetMaxValue() / 4;
                }
                else
                {
                    increaseValue = foodController.Upgrader.GetMaxValue() - foodController.Value;
                }
                if (increaseValue < 4)
                {
                    increaseValue = 4;
                }

                float valueFloat = (increaseValue);
                int valueInt = (int)valueFloat;

                price = (valueInt) * 4;
                if (valueFloat > price)
                {
                    price++;
                }

                // Food is added before money is taken. The CanBuy check below uses this portion's
                // price, not one recomputed for the new food level.
                foodController.AddFood(increaseValue, true, true);
                moneyController.AddMoney(-price);

                // When a portion of the same price can no longer be paid, the same 0.5 to 4 s rule
                // applies. Outside that window the meal ends here with the bowls spawned and a
                // direct switch to idle.
                if (moneyController.CanBuy(price) == false)
                {
                    if ((System.DateTime.UtcNow - startTime).TotalSeconds > 0.5
                        && (System.DateTime.UtcNow - startTime).TotalSeconds <= 4)
                    {
                        justFood = true;
                    }
                    else
                    {
                        if (InterfaceController.instance.noGoldCloud.gameObject.activeSelf == false &&
                            showCloud == true && bar < 0.95f)
                        {
                            InterfaceController.instance.noGoldCloud.Show(true);
                            showCloud = false;
                        }
                        isEating = false;
                        CreateMisk();
                        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.MISK_EAT, 1);
                        DogAnimator.ShowIdle(DogAnimator.FlippedNow());
                        vegetableAutoSleepController.sleepAfterEat = true;
                        break;
                    }
                    
                }
                moneyController.CreateMoneyAnimation(price.ToString());
            }
                
            // These run on every pass, including justFood passes where nothing was bought.
            IngameTutorial.FinishTutorial(IngameTutorialTypes.FOOD);
            SoundsController.instance.PlaySoundSecondary(AudioTypes.DOG_EAT_MONEY);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Spawns the bowls at the two template transforms, facing the dog's current side, and stops
    /// the eating sound.
    /// </summary>
    public void CreateMisk()
    {
        BowlSpawner.instance.SpawnBowl(miskTemplate.position, soupTemplate.position, DogAnimator.FlippedNow(), miskTemplate.rotation, soupTemplate.rotation);
        SoundsController.instance.StopSound(AudioTypes.DOG_EAT);
    }

    /// <summary>
    /// Returns early when no meal is running, so the window and movement handlers can call it at
    /// any time; otherwise it stops every coroutine on this component.
    /// </summary>
    public void StopEat()
    {
        if (!isEating)
        {
            return;
        }

        isEating = false;
        progressBar.SetProgressBarActive(false);
        StopAllCoroutines();
        CreateMisk();
        DogAnimator.ShowIdle(DogAnimator.FlippedNow());
    }

    public Transform miskTemplate;
    public Transform soupTemplate;

    /// <summary>
    /// Entering the kennel arms the controller and clears the timer flag; Update starts the timer
    /// itself.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other == kennelCollider)
        {
            timerStarted = false;
            triggered = true;
        }
    }

    /// <summary>
    /// Leaving the kennel resets all meal state without spawning the bowls, and re-arms the
    /// once-per-visit no-gold cloud.
    /// </summary>
    public virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other == kennelCollider)
        {
            triggered = false;
            StopAllCoroutines();
            isEating = false;
            progressBar.SetProgressBarActive(false);
            timerStarted = false;
            if (InterfaceController.instance.noGoldCloud != null && InterfaceController.instance.noGoldCloud.gameObject.activeSelf)
            {
                InterfaceController.instance.noGoldCloud.Hide();
            }
            showCloud = true;
        }
    }

    /// <summary>
    /// Matters only inside the kennel: any state other than stay ends a running meal.
    /// </summary>
    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        if (!triggered)
        {
            return;
        }

        if (movementState != MovementState.stay)
        {
            if (isEating)
            {
                StopEat();
            }
        }
    }

    /// <summary>
    /// Uses the same two conditions Update checks before it starts the timer: bar below 0.95 and
    /// the next portion affordable.
    /// </summary>
    public bool CanEat()
    {
        if (foodController.Bar.Value >= 0.95f)
        {
            return false;
        }
        if (!moneyController.CanBuy(price))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Drives the pre-meal timer each frame. Any blocking condition cancels a started timer, and so
    /// does an idle time under 1 s.
    /// </summary>
    void Update()
    {
        if (!triggered)
        {
            return;
        }
        if (isEating || interfaceWaiting || dogBehaviour.state != MovementState.stay || TouchBehaviour.downed || vegetableAutoSleepController.actionWasRegistered || !deathController.IsAlive || SleepController.Instance.IsSleeping || LoadingScreen.IS_LOADING_NOW)
        {
            if (timerStarted)
            {
                HideTimer();
            }
            return;
        }

        if (vegetableAutoSleepController.GetVegetableSeconds() < 1)
        {
            if (timerStarted)
            {
                HideTimer();
            }
            return;
        }

        if (!timerStarted)
        {
            // The timer does not start while the bar is nearly full or the next portion cannot be
            // paid; the second case also shows the no-gold cloud once per visit.
            if (foodController.Bar.Value >= 0.95f)
            {
                return;
            }
            if(moneyController.CanBuy(price) == false)
            {
                if (InterfaceController.instance.noGoldCloud.gameObject.activeSelf == false && showCloud == true)
                {
                    InterfaceController.instance.noGoldCloud.Show(true);
                    showCloud = false;
                }
                return;
            }

            StartTimer();
        }


        // Progress is idle time over the timeout, not time since StartTimer: with a 2.3 s timeout,
        // 1150 ms idle gives 0.5. The bar's delay share is then subtracted, so Eat starts only
        // once the adjusted value reaches 1.
        float progress = (float)vegetableAutoSleepController.GetVegetableMilliseconds() / (autoEatTimeout * 1000);
        progressBar.SetProgressBarValue(progress, autoEatTimeout);

        progress -= progressBar.delayTimeSeconds / progressBar.waitTime;

        if (progress >= 1)
        {
            // Eat sets isEating at once, so on the next frame the early return above hides the
            // timer, because timerStarted is still true.
            StartCoroutine(Eat());
            SoundsController.instance.PlaySound(AudioTypes.BOWL, false);
            progressBar.SetProgressBarActive(false);
        }
    }
    private bool showCloud = true;

    public void HideTimer()
    {
        progressBar.SetProgressBarActive(false);
        timerStarted = false;
    }

    private void StartTimer()
    {
        progressBar.SetProgressBarActive(true);
        progressBar.SetProgressBarValue(0f, -1f);
        timerStarted = true;
    }

    public bool timerStarted = false;
    private bool interfaceWaiting;
    public bool triggered;
}
