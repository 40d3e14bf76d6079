/*
 * Tracks whether the dog is dead, counts down the wait before it revives, prices an instant
 * revival in crystals, and saves the death state. Die marks the dog dead and records the death
 * time. FinishDie sets the revive time RES_TIME ahead and plays the death effects.
 * StartDeathCoroutine or OnApplicationPause then runs WaitCoroutine, which redraws the timer and
 * price every second until Revive and a respawn. InstantRessurect ends the wait early. NewSave
 * writes the dead flag and both times to DBController, and Load reads them back and resumes an
 * unfinished wait.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using SmartLocalization;

public class DeathContoller : Singleton<DeathContoller>
{
    /// <summary>
    /// Remaining seconds below which an instant revive costs nothing: UpdateUI shows the free label
    /// and InstantRessurect charges nothing under this value.
    /// </summary>
    public const int FREE_LEFT_SECONDS = 300; 

    /// <summary>
    /// GetPrice scales the per-hour price by the share of this full wait still left.
    /// </summary>
    public const int RES_TIME = 3600; // seconds == 1 hour

    /// <summary>
    /// Written to respCost only in Awake; UpdateUI overwrites that text on every redraw.
    /// </summary>
    public int respCrystalPrice = 1;

    public Text TimeText;

    public Text respCost;

    public KennelSticker Button;

    public KennelSticker timerResp;

    public HealScreenController healScreen;

    public DogAnimator dogAnimator;

    /// <summary>
    /// Seconds left in the current wait, clamped at zero when set; WaitCoroutine decrements it and
    /// GetPrice and UpdateUI read it.
    /// </summary>
    private int leftTime;

    private int totalTime;

    /// <summary>
    /// Starts true, so Load sees wasAlive as true on the first load.
    /// </summary>
    private bool _isAlive = true;

    private DateTime ResTime;

    private DateTime DeathTime;

    /// <summary>
    /// Record read from key 3000 in Awake. While it is null the next revive is free (RestIsFree).
    /// InstantRessurect creates it after a free revive so later revives are priced, and NewSave
    /// writes it.
    /// </summary>
    private DBParametrData respData;

    /// <summary>
    /// Localized label shown instead of a price; UpdateText refreshes it when the language changes.
    /// </summary>
    private string freeText = LanguageManager.Instance.GetTextValue("UI.Sticker6");

    /// <summary>
    /// Crystals for a full RES_TIME wait, indexed by the number of paid revives so far; past the
    /// last entry GetPrice uses 12.
    /// </summary>
    public int[] RevivePrice;

    /// <summary>
    /// Static callback invoked by the IsAlive setter whenever false is assigned.
    /// </summary>
    public static Action onDeath;

    public MultipleTrigger kennelTrigger;

    /// <summary>
    /// True while WaitCoroutine is counting, so OnApplicationPause does not start a second
    /// countdown. Cleared on death, by DieToKennel and at the end of the countdown.
    /// </summary>
    private bool waitCoroutine;

    /// <summary>
    /// Registers this object as the shared instance as soon as it is constructed.
    /// </summary>
    public DeathContoller()
    {
        instance = this;
    }
    
    /// <summary>
    /// Бесплатный ли на данный момент востановитель после смерти
    /// </summary>
    /// <returns></returns>
    private bool RestIsFree()
    {
        // Null means no record exists under key 3000 yet.
        return respData == null;
    }

    void Awake()
    {
        // Fails in Awake rather than later inside UpdateUI.
        if (TimeText == null)
        {
            throw new NullReferenceException("TimeText");
        }

        // Whether this record exists decides if the next revive is free.
        respData = DBController.instance.GetParamData(3000);
        respCost.text = respCrystalPrice.ToString();        
        // Load may start the countdown at once, which needs the labels set above.
        Load();

    }

    private void Start()
    {
        // Load in Awake may already have restored a dead state; the background elements stay
        // hidden then.
        if (!IsAlive)
        {
            InterfaceController.instance.SetActiveBackGroundElements(false, null);
        }

        // Removed again in OnDestroy.
        LanguageController.instance.languageManager.OnChangeLanguage += UpdateText;
    }

    void UpdateText(LanguageManager thislanguagemanager)
    {
        freeText = LanguageManager.Instance.GetTextValue("UI.Sticker6");

    }

    void OnDestroy()
    {
        // Any exception while unsubscribing is swallowed so destruction goes on.
        try
        {
            LanguageController.instance.languageManager.OnChangeLanguage -= UpdateText;
        }
        catch (Exception )
        {
            
        }
    }

    /// <summary>
    /// On resume while dead, remaining and total seconds are recomputed from the stored UTC times,
    /// so time spent in the background counts. On pause while dead, a push is sent when more than
    /// 900 seconds (15 minutes) remain.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {

            if (IsAlive)
            {
                return;
            }

            // Local that hides the field of the same name; it is only passed on to UpdateUIForce.
            float totalTime = (float)(ResTime - DeathTime).TotalSeconds;

            float currTime = (float)(ResTime - DateTime.UtcNow).TotalSeconds;

            // Example: ResTime an hour after DeathTime and 40 minutes already passed gives left
            // 1200 and total 3600.
            UpdateUIForce(Mathf.RoundToInt(currTime), Mathf.RoundToInt(totalTime));

            // When the dog's y position is below zero, DieToKennel stops all coroutines and clears
            // waitCoroutine, so the check below starts a fresh countdown.
            if (DogBehaviour.instance.transform.position.y < 0f)
            {
                Singleton<LightController>.Instance.StopDieLight();
                DieToKennel();
            }

            if (waitCoroutine)
            {
                return;
            }
            StopAllCoroutines();
            // force true is handed to healScreen.Show, which WaitCoroutine calls only if the
            // button is not already active.
            StartCoroutine(WaitCoroutine(Mathf.RoundToInt(currTime), 
                                         Mathf.RoundToInt(totalTime), true));            
            
        }
        else
        {
            if (IsAlive)
            {
                return;
            }
            // Вышли
            float currTime = (float)(ResTime - DateTime.UtcNow).TotalSeconds;
            if (currTime > 900)
            {
                PushNotifyController.instance.SendDeathPush((long)currTime);
            }
            
        }
    }

    /// <summary>
    /// Setting false resets waitCoroutine and notifies the tutorial, the kennel trigger and
    /// onDeath. Each assignment of false repeats this, even when the dog is already dead. Setting
    /// true only stores the flag.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            return _isAlive;
        }
        protected set
        {
            _isAlive = value;
            if (!value)
            {
               waitCoroutine=false;
                if (IngameTutorial.instance != null)
                {
                    IngameTutorial.instance.OnDeath();
                }
                if (kennelTrigger.isShowed)
                {
                    kennelTrigger.Hide();
                }
                if (onDeath != null)
                {
                    onDeath();
                }
            }
        }
    }

    /// <summary>
    /// Record holding ResTime for saving; NewSave loads or creates it.
    /// </summary>
    private DBParametrData resData;

    /// <summary>
    /// Its BoolValue is the saved dead flag and its IntValue counts paid revives, which GetPrice
    /// uses as the RevivePrice index.
    /// </summary>
    private DBParametrData isDeathData;

    /// <summary>
    /// Record holding DeathTime for saving.
    /// </summary>
    private DBParametrData deathTimeData;

    private int GetCurrentCrystalReviveCount()
    {
        // No record yet counts as zero paid revives.
        return isDeathData == null ? 0 : isDeathData.IntValue;
    }

    /// <summary>
    /// Returns 0 while alive. Otherwise the price is the per-hour price times the share of an hour
    /// left, rounded up to whole crystals. Example: price 6 and 1800 s left gives 6 * 1800 / 3600 =
    /// 3; 1801 s gives about 3.002, which rounds up to 4.
    /// </summary>
    private int GetPrice(float time) // seconds of resurection
    {
        if (IsAlive)
        {
            return 0;
        }
        int x = 0;
        if (GetCurrentCrystalReviveCount() >= RevivePrice.Length)
        {
            x = 12;
        }
        else
        {
            x = RevivePrice[GetCurrentCrystalReviveCount()];
        }

        float f = x * time / RES_TIME;

        int ceil = Mathf.CeilToInt(f);
        if (ceil >= f)
        {
            return ceil;
        }
        else
        {
            return ceil+1;
        }

    }

    public void Die()
    {
        // Ignored when the dog is already dead.
        if (!IsAlive)
        {
            return;
        }

        VegetableAutoSleepController.instance.RegisterAction(false);
        // forceWaitEvent is true only while the dog is in the air.
        DogBehaviour.instance.StopDog(DogStopReason.Death, forceWaitEvent: DogBehaviour.instance.InAir());
        IsAlive = false;
        // Only DeathTime is set here; FinishDie sets ResTime and the countdown starts later.
        DeathTime = DateTime.UtcNow;
        if (EnemiesController.Instance != null)
        {
            EnemiesController.Instance.OnDogDeath();
        }
    }

    /// <summary>
    /// Finishes the death: wakes a sleeping dog and hides its panels, plays the death animation and
    /// light, hides the player, sets the revive time, spawns the bag and hides the background. It
    /// does not start the countdown; StartDeathCoroutine does.
    /// </summary>
    public void FinishDie()
    {
        if (Singleton<SleepController>.Instance.IsSleeping)
        {
            Singleton<SleepController>.Instance.IsSleeping = false;
            Singleton<SleepController>.Instance.InvokeWakeUpEvent();
            InterfaceController.instance.TopPanelShow(false);
            InterfaceController.instance.DownPanelShow(false);
        }
        if (AutoEatController.instance != null)
        {
            AutoEatController.instance.OnDeath();
        }
        dogAnimator.ShowAnimation(DogAnimations.Death, false);
        if (InventoryItemsController.instance.itemPanelController.IsOpened())
        {
            InventoryItemsController.instance.itemPanelController.Close();
        }
        PlayerController.instance.Hide();
        SetDeathTime();
        IsAlive = false;
        Singleton<LightController>.Instance.StartDieLight();
        BagController.instance.SpawnAllBag();
        SoundsController.instance.StopIdle();
        // The integer overload excludes the upper bound, so index is 0 or 1 and picks one of two
        // death sounds.
        int index = UnityEngine.Random.Range(0, 2);

        SoundsController.instance.PlaySound(index == 0 ? AudioTypes.DogDieLong : AudioTypes.DogDieShort);
        InterfaceController.instance.SetActiveBackGroundElements(false, null);
    }

    private void SetDeathTime()
    {
        // The revive time is RES_TIME seconds from now, with the death time now.
        DateTime time = DateTime.UtcNow.AddSeconds(RES_TIME);
        SetDeathTime(time, DateTime.UtcNow);          
    }

    private void SetDeathTime(DateTime res, DateTime death)
    {
        ResTime = res;
        DeathTime = death;
    }

    /// <summary>
    /// Needs ResTime and DeathTime already set. It does not stop a countdown that is already
    /// running.
    /// </summary>
    public void StartDeathCoroutine()
    {
        float totalTime = (float)(ResTime - DeathTime).TotalSeconds;

        float currTime = (float)(ResTime - DateTime.UtcNow).TotalSeconds;
        StartCoroutine(
            WaitCoroutine(Mathf.RoundToInt(currTime), 
                          Mathf.RoundToInt(totalTime), 
                          force:false));       
    }

    public void DieToKennel()
    {
        // StopAllCoroutines also ends WaitCoroutine; callers start a new countdown afterwards.
        PlayerController.instance.Die();
        StopAllCoroutines();
        waitCoroutine = false;
    }

    public void RestoreButtonClick()
    {
    }

    /// <summary>
    /// Restores the alive flag, input and background UI only. Respawn and healing are done by the
    /// callers.
    /// </summary>
    public void Revive()
    {
        IsAlive = true;
        if (InterfaceController.instance != null)
        {
            InterfaceController.instance.SetActiveBackGroundElements(true, null);
        }
        if (DogBehaviour.instance != null)
        {
            DogBehaviour.instance.inputIgnore = false;
        }
        SleepController.instance.SleepTrigger.Show();
    }

    public void InstantRessurect()
    {
        // Priced from leftTime as counted down by WaitCoroutine.
        int price = GetPrice(this.leftTime);

        // Goes ahead when the revive is free, affordable, or under FREE_LEFT_SECONDS.
        if (RestIsFree() ||
            CrystalController.instance.Crystals >= price ||
            this.leftTime < FREE_LEFT_SECONDS)
        {
            // Crystals are charged only when neither free condition applies. isDeathData counts
            // the paid revives, which raises the next price. NewSave first stores the dead state
            // (building isDeathData), so the next save, alive, writes the raised count.
            if (!RestIsFree() && this.leftTime >= FREE_LEFT_SECONDS)
            {
                NewSave();
                CrystalController.instance.AddCrystals(-price);
                isDeathData.IntValue++;
            }
            StopAllCoroutines();
            // Any later calculation from ResTime then finds no time left.
            ResTime = DateTime.UtcNow;
            this.leftTime = 0;
            Revive();
            Button.Hide();
            Button.Hide();
            timerResp.Hide();
            healScreen.Hide(false);
            PlayerController.instance.Spawn();
            DogBehaviour.instance.dogAnimator.ReinitCurrentAnimator();
            DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
            DogBehaviour.instance.dogAnimator.FixEars(DogAnimations.Idle);
            HealthController.instance.AddHealth(800);
            // After a free revive a record under key 3000 is created, so RestIsFree turns false
            // and later revives are priced; NewSave stores it.
            if (RestIsFree())
            {                
                this.respData = new DBParametrData(3000);
                respData.BoolValue = true;                
            }            
        }
        else
         if (CrystalController.instance.Crystals < price &&
             !InterfaceController.instance.noGoldCloud.gameObject.activeSelf)//если мало кристалов
        {
            DonatPopup.instance.ForceShow(DonatType.DONAT);
        }                
    }

    /// <summary>
    /// Clamps left at zero and uses left when total is zero, then redraws without starting a
    /// countdown.
    /// </summary>
    private void UpdateUIForce(int left, int total) // helper
    {   
        this.leftTime = left > 0 ? left : 0;

        this.totalTime = total == 0 ? left : total;

        UpdateUI();
    }

    /// <summary>
    /// The button, timer and heal screen are shown only if the button is not already active, so a
    /// restarted countdown does not show them again. Ticks use WaitForSeconds(1), so game time
    /// scaling affects them. Example: left 5 gives five ticks and then the revive; left 0 or less
    /// revives as soon as the coroutine starts.
    /// </summary>
    private IEnumerator WaitCoroutine(int left, int total, bool force)
    {
        waitCoroutine = true;
       bool buttonIsEnable =
            Button.gameObject.activeInHierarchy;
        if(!buttonIsEnable)
        {
            timerResp.Show();
            Button.Show();
            healScreen.Show(force);
        }
        this.leftTime = left > 0 ? left : 0;

        this.totalTime = total == 0 ? left : total;

        UpdateUI();

        while (leftTime > 0)
        {
            yield return new WaitForSeconds(1);

            leftTime--;

            UpdateUI();
        }

        // Same respawn as InstantRessurect, without a charge and without reinitialising the
        // animator.
        Revive();
        Button.Hide();
        timerResp.Hide();
        healScreen.Hide(false);
        PlayerController.instance.Spawn();
        if (DogBehaviour.instance != null)
        {
            DogBehaviour.instance.dogAnimator.FixEars(DogAnimations.Idle);
        }
        if (HealthController.instance != null)
        {
            HealthController.instance.AddHealth(800);
        }
        waitCoroutine = false;
    }

    public void Blink()
    {
        // Does not restart the blink while any animation on the button is playing.
        if (Button.animation.isPlaying)
        {
            return;
        }
        Button.animation.Play("RespButtonBlink");
    }

    /// <summary>
    /// Formats leftTime as h:mm:ss and drops empty leading parts. Example: 3725 gives mins 62, then
    /// secs 5, hours 1 and mins 2, so "1:02:05"; 45 gives just "45".
    /// </summary>
    void UpdateUI()
    {
        TimeSpan t =
            new TimeSpan(0, 0, this.leftTime);

        float secs = (float)t.TotalSeconds;

        if (secs < 0)
        {
            secs = 0;
        }


        int mins = (int)secs / 60;

        if (mins != 0)
        {
            secs %= 60;
        }

        int hours = mins / 60;

        if (hours != 0)
        {
            mins = mins % 60;
        }

        string secsText = secs.ToString();

        string minsText = mins.ToString();

        if (secsText.Length < 2)
        {
            secsText = "0" + secsText;
        }

        if (minsText.Length < 2)
        {
            minsText = "0" + mins;
        }     
        
        // A price is shown only above FREE_LEFT_SECONDS when the revive is not free; otherwise the
        // free label.
        if (leftTime > FREE_LEFT_SECONDS && !RestIsFree())
        {
            respCost.text = GetPrice(leftTime).ToString();
        }
        else
            respCost.text = freeText;

        TimeText.text =
            (hours != 0 ? hours.ToString() + ":" : string.Empty)                       +             // hours exists and not equel zero?
            (mins != 0 || hours != 0 ? minsText +  ":" : string.Empty) + secsText;  
    }

    public void NewSave()
    {
        // Stores the record created after a free revive.
        if (this.respData != null)
        {
            DBController.instance.AddObject<DBParametrData>(respData);
        }

        if (this.resData == null)
        {
            this.resData = DBController.instance.GetParamData(FREE_LEFT_SECONDS);
        }
               
        if (this.resData == null)
        {
            this.resData = new DBParametrData(FREE_LEFT_SECONDS);
        }

        if (this.isDeathData == null)
        {
            this.isDeathData = DBController.instance.GetParamData(500);
        }

        if (this.isDeathData == null)
        {
            this.isDeathData = new DBParametrData(500);
        }

        if (this.deathTimeData == null)
        {
            this.deathTimeData = DBController.instance.GetParamData(400);
        }

        if (this.deathTimeData == null)
        {
            this.deathTimeData = new DBParametrData(400);
        }

        // Skips every write when alive and the saved flag already says alive.
        if (this.isDeathData.BoolValue == !this.IsAlive && this.IsAlive)
        {
            return;
        }

        this.isDeathData.BoolValue = !this.IsAlive;

        DBController.instance.AddObject<DBParametrData>(this.isDeathData);
        // The times are written only while dead.
        if (this.IsAlive)
        {
            return;
        }

        this.resData.DateTimeValue = ResTime;
        this.deathTimeData.DateTimeValue = DeathTime;

        DBController.instance.AddObject<DBParametrData>(this.resData);
        DBController.instance.AddObject<DBParametrData>(this.deathTimeData);              
    }

    public void Load()
    {        
        // Reads all three records fresh from storage.
        this.resData = DBController.instance.GetParamData(FREE_LEFT_SECONDS);
        
        this.isDeathData = DBController.instance.GetParamData(500);
        
        this.deathTimeData = DBController.instance.GetParamData(400);

        // No saved flag leaves the dog alive, as on a first run.
        if (this.isDeathData == null)
        {
            return;
        }

        bool wasAlive = this.IsAlive;

        this.IsAlive = !this.isDeathData.BoolValue;

        DateTime resTime = resData.DateTimeValue;

        DateTime deathTime = deathTimeData.DateTimeValue;

        // A saved death whose revive time is still ahead restores both times, sends the dog to the
        // kennel and restarts the countdown from the time left.
        if (resTime > DateTime.UtcNow && !this.IsAlive)
        {
            SetDeathTime(resTime, deathTime);
            DieToKennel();           
            StartDeathCoroutine();

        }
        else if (this.isDeathData.BoolValue && wasAlive)
        {
            DieToKennel();           
            StartDeathCoroutine();

        }
        else
        {
            IsAlive = true;           
        }
    }
}
