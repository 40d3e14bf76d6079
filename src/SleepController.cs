    /*
     * Tracks whether the dog sleeps in its house (Sleep) or where it stands (FinishBlockedSleep),
     * and drives sound, UI, tutorial and energy around that state. The IsSleeping setter fans out
     * each change. It raises OnSleep and starts a 0.5 s loop that shows or hides the kennel,
     * unlimited-energy, energy-buy and ad stickers, and on waking it restores the UI. Save stores
     * the sleeping flag with a UTC time in parameter 1100, the house flag in 1200 and the last
     * rewarded video time in 4100. Init runs from Start and on app pause. On resume it restores
     * saved sleep and credits energy for the elapsed seconds, and on pause it puts a grounded dog
     * to sleep and may schedule a push.
     */
    using UnityEngine;
using System.Collections;
using System;

public class SleepController : Singleton<SleepController>
{
    public Vector2 CameraPosition;
    /// <summary>
    /// Raised by the IsSleeping setter only when sleep begins, not when an already sleeping dog is
    /// set asleep again.
    /// </summary>
    public static event Action OnSleep;

    public event Action OnWakeUp;

    /// <summary>
    /// кнопка спальни
    /// </summary>
    public KennelSticker Button;

    public KennelSticker UnlimEnergyButton;

    /// <summary>
    /// кнопки трат в спальне при низкой энергии
    /// </summary>
    public SleepEnergyBuyButton[] SleepEnergyBuyButtons;
    public MultipleTrigger SleepTrigger;
    public DogAnimator dogAnimator;
    public DogBehaviour dogBehaviour;

    DateTime SleepTime;
    /// <summary>
    /// True for house sleep, false for sleeping in place; CheckStickers and CanShowVideo read it.
    /// </summary>
    public bool IsSleepingHouse;
    public GameObject notEnergyArrow;
    /// <summary>
    /// Keeps a second CheckCoroutine from starting while one is running.
    /// </summary>
    bool CheckCoroutineEnabled = false;

    /// <summary>
    /// Set by OnShowVideoFinish so the next Save writes lastVideoTimeData.
    /// </summary>
    bool needSave = false;
    DBParametrData dataSleepHouse;
    DBParametrData dataSleep;
    public EnergyController EnergyController;
    /// <summary>
    /// True until Start has run Init, so OnApplicationPause ignores earlier pauses.
    /// </summary>
    bool startInit = true;
    /// <summary>
    /// Becomes true after the first Init that finds saved sleep data, so house sleep is re-entered
    /// through Sleep only once.
    /// </summary>
    bool notFirstInit = false;
    /// <summary>
    /// Set by Init from fromAppPause, and read and cleared by the setter to force the sleep sound
    /// once.
    /// </summary>
    bool nextSleepFromPause;

    Action wakeupAction;
    DBParametrData lastVideoTimeData;

    public SleepController()
    {
        Instance = this;
    }

    void Start()
    {
        Init(false, false);
        startInit = false;
    }

    public bool __IsSleeping = false;
    public bool IsSleeping
    {
        get
        {
            return __IsSleeping;
        }
        set
        {
            // These steps run before the guard below, so setting true on a sleeping dog still
            // notifies the tutorial and changes the sound.
            if (value == false)
            {
                Singleton<EnergyController>.Instance.timer.gameObject.SetActive(false);
                if (InterfaceController.instance != null)
                {
                    InterfaceController.instance.kennelTrigger.TryOpenAfterWindow();
                }

                SoundsController.instance.SleepSnapshotActive(false);
            }
            else
            {
                if (IngameTutorial.instance != null)
                    IngameTutorial.instance.OnSleep();

                if (nextSleepFromPause)
                {
                    SoundsController.instance.SleepSoundForce();

                    nextSleepFromPause = false;
                }
                else
                {
                    SoundsController.instance.SleepSnapshotActive(false);
                }
            }

                // Repeated sleep requests stop here, so OnSleep, the sticker loop and the arrow
                // alpha change happen once per sleep.
                if (__IsSleeping && value == true)
                return;

            __IsSleeping = value;
            if (OnSleep != null && __IsSleeping)
                OnSleep();

            if (__IsSleeping == true)
            {
                DogBehaviour.instance.CancelStopDog();
                Singleton<LightController>.Instance.EnableSleepGO();
                if (!CheckCoroutineEnabled)
                    StartCoroutine(CheckCoroutine());

                if (InterfaceController.instance != null)
                    InterfaceController.instance.uiArrowsParentAlphaGroup.alpha = 0;
            }
            else
            {
                if (InterfaceController.instance != null)
                    InterfaceController.instance.uiArrowsParentAlphaGroup.alpha = 1;
            }

            if (value == false && IngameTutorial.instance != null)
            {
                IngameTutorial.instance.CheckOtherTutorials();
            }

            // The ad sticker is hidden on every accepted change, whether falling asleep or waking.
            if (sleepADKennel.gameObject.activeInHierarchy)
                sleepADKennel.Hide();
        }
    }

    IEnumerator CheckCoroutine()
    {
        // The loop ends by itself once IsSleeping is false and clears the flag so the next sleep
        // can restart it; the first check comes after 0.5 s.
        CheckCoroutineEnabled = true;
        while (IsSleeping)
        {
            yield return new WaitForSeconds(0.5f);
            CheckStickers();
        }
        CheckCoroutineEnabled = false;
    }

    void CheckStickers()
    {
        if (!IsSleeping) return;

        if (Singleton<EnergyController>.Instance.IsUnderBoundaryValue(false))
        {
            if (!sleepADKennel.gameObject.activeInHierarchy)
                TryShowVideo();
        }
        else if (sleepADKennel.gameObject.activeInHierarchy) sleepADKennel.Hide();

        // The house button is only shown here; WakeUp hides it.
        if (IsSleepingHouse && !Button.gameObject.activeInHierarchy)
        {
            if (IsSleepingHouse)
            {
                Button.Show();
            }
        }

        if (!UnlimEnergyButton.gameObject.activeInHierarchy)
        {
            // The unlimited-energy button follows CanShowUnlimEnergyButton in both directions.
            if (Singleton<EnergyController>.Instance.CanShowUnlimEnergyButton())
            {
                UnlimEnergyButton.Show();
            }
        }
        else if (!Singleton<EnergyController>.Instance.CanShowUnlimEnergyButton())
        {
            UnlimEnergyButton.Hide();
        }

        if (this.EnergyController.IsUnderBoundaryValue(false))
        {
            // Element 0 stands for the whole array, which must not be empty; buy buttons appear
            // only for in-place sleep with low energy.
            if (!IsSleepingHouse && !SleepEnergyBuyButtons[0].isActiveAndEnabled)
            {
                for (int i = 0; i < SleepEnergyBuyButtons.Length; i++)
                {
                    SleepEnergyBuyButtons[i].Show();
                }
            }
        }
        else if (SleepEnergyBuyButtons[0].isActiveAndEnabled)
        {
            for (int i = 0; i < SleepEnergyBuyButtons.Length; i++)
            {
                SleepEnergyBuyButtons[i].Hide();
            }
        }
    }

    public void InvokeWakeUpEvent()
    {
        // WakeUp does not raise this event; callers use InvokeWakeUpEvent separately.
        if (OnWakeUp != null)
            OnWakeUp();
    }

    public void Save()
    {
        if (needSave)
        {
            needSave = false;

            // The video time is written only after OnShowVideoFinish flagged it.
            if (lastVideoTimeData != null) DBController.Instance.AddObject<DBParametrData>(lastVideoTimeData);
        }

        if (dataSleepHouse == null) dataSleepHouse = DBController.Instance.GetParamData(1200);
        if (dataSleep == null) dataSleep = DBController.Instance.GetParamData(1100);

        if (dataSleep == null) dataSleep = new DBParametrData(1100);
        if (dataSleepHouse == null) dataSleepHouse = new DBParametrData(1200);

        // While the dog sleeps, each Save rewrites the row and refreshes DateTimeValue, and Init
        // later measures elapsed sleep from that time. Awake rows are written only on change or
        // while OID is 0.
        if (dataSleep.BoolValue != IsSleeping || IsSleeping || dataSleep.OID == 0)
        {
            dataSleep.BoolValue = IsSleeping;
            dataSleep.DateTimeValue = DateTime.UtcNow;
            DBController.Instance.AddObject<DBParametrData>(dataSleep);
        }

        if (dataSleepHouse.BoolValue != IsSleepingHouse || dataSleepHouse.OID == 0)
        {
            dataSleepHouse.BoolValue = IsSleepingHouse;
            DBController.Instance.AddObject<DBParametrData>(dataSleepHouse);
        }
    }

    public void StartBlockedSleep()
    {
        // Only requests the stop; the sleep state is set later by FinishBlockedSleep.
        dogBehaviour.StopDog(DogStopReason.Sleep);
    }

    public void FinishBlockedSleep(bool sound)
    {
        // A dog in the air cannot fall asleep.
        if (DogBehaviour.instance.InAir())
            return;

        if (sound)
        {
            FinishBlockedSleep();
        }
        else
        {
            // This silent path skips the already-sleeping check, the velocity reset and the sleep
            // sounds of the parameterless overload.
            IsSleeping = true;

            if (dogBehaviour.transform.position.y <= 0f)
            {
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.SLEEP_UNDERGROUND, 1);
            }

            this.EnergyController.timer.gameObject.SetActive(true);
            IsSleepingHouse = false;
            dogAnimator.ShowAnimation(DogAnimations.SleepIdle, true);
            InterfaceController temp = InterfaceController.instance;
            if (temp != null)
            {
                if (temp != null && temp.kennelTrigger.isShowed)
                {
                    temp.kennelTrigger.HideSound(true);
                }

                InterfaceController.instance.TopPanelHide(false);
            }
        }
    }

    public void FinishBlockedSleep()
    {
        // A second call while asleep changes nothing.
        if (this.IsSleeping)
            return;

        this.IsSleeping = true;
        dogBehaviour.rigidbody2D.velocity = Vector2.zero;
        if (dogBehaviour.transform.position.y <= 0f)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.SLEEP_UNDERGROUND, 1);
        }

        this.EnergyController.timer.gameObject.SetActive(true);
        IsSleepingHouse = false;

        if (dogBehaviour != null && dogBehaviour.rigidbody2D != null)
        {
            dogBehaviour.rigidbody2D.velocity = Vector2.zero;
            dogBehaviour.state = MovementState.Idle;
        }

        dogAnimator.ShowAnimation(DogAnimations.SleepIdle, true);
        SoundsController.instance.PlaySoundSecondary(AudioTypes.SLEEP_IN);
        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SLEEP);
        // After 0.756 s, SoundSleepingEnable replays the sleep idle sound, but only if the dog is
        // still asleep.
        Invoke("SoundSleepingEnable", 0.756f);

        InterfaceController temp = InterfaceController.instance;
        if (temp != null)
        {
            if (temp != null && temp.kennelTrigger.isShowed)
            {
                temp.kennelTrigger.HideSound(true);
            }

            InterfaceController.instance.TopPanelHide(false);
        }
    }

    public void SoundSleepingEnable()
    {
        if (this.IsSleeping)
        {
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SLEEP);
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // Ignored until Start has run Init, and skipped while ads, loading, social windows,
        // comics, the frame tutorial or a purchase are active.
        if (startInit) return;

        if (!CanSleepOnPause())
            return;

        if (LoadingScreen.IS_LOADING_NOW) return;

        Init(pause, true);
    }

    public static bool CanSleepOnPause()
    {
        if (InGameAdController.IsADShowing()) return false;
        if (LoadingScreen.IS_LOADING_NOW) return false;

        if (SocialWindowsController.IS_FB_OPENED) return false;
        // A missing social or comics controller also blocks sleeping.
        if (SocialWindowsController.instance == null || SocialWindowsController.instance.IS_SOCIAL_OPENED)
            return false;
        if (ComicsController.instance == null || ComicsController.instance.IsComicsActive())
            return false;
        if (FrameTutorialController.Instance.window.gameObject.activeInHierarchy) return false;
        if (BillingController.PurchaseNow)
            return false;
        return true;
    }

    public void Init(bool pause, bool fromAppPause, bool skipEnergy = false)
    {
        nextSleepFromPause = fromAppPause;
        if (!pause)
        {
            // Only the first load reads the video time, so a resume keeps the value held in
            // memory.
            if (!fromAppPause)
                lastVideoTimeData = DBController.Instance.GetParamData(4100);

            // A dead dog gets no sleep restore and no energy.
            if (DeathContoller.Instance.IsAlive == false) return;

            DBParametrData sleepData = DBController.Instance.GetParamData(1100);
            DBParametrData sleepHouseData = DBController.Instance.GetParamData(1200);

            if (sleepData != null)
            {
                float RestorePerSecond = 0;
                // Saved asleep with a house flag: house sleep calls Sleep on the first load only,
                // and in-place sleep puts the dog down without the sleep-in sound.
                if (sleepHouseData != null && sleepData.BoolValue == true)
                {
                    if (sleepHouseData.BoolValue)
                    {
                        RestorePerSecond = EnergyController.RES_IN_SEC * 1;
                        if (notFirstInit == false)
                            Sleep();
                    }
                    else
                    {
                        RestorePerSecond = PlayerController.Instance.transform.position.y > 0.8 ? EnergyController.RES_IN_SEC : EnergyController.RES_IN_SEC;
                        FinishBlockedSleep(false);
                        if (!IsSleeping)
                        {
                            if (fromAppPause)
                            {
                                dogBehaviour.StopDog(DogStopReason.Sleep);
                            }
                            else
                            {
                                FinishBlockedSleep(false);
                            }
                        }
                        else
                        {
                            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SLEEP);
                        }
                    }

                    if (sleepHouseData.BoolValue == false)
                    {
                        if (DogBehaviour.instance.InAir())
                            dogAnimator.ShowIdle(dogAnimator.FlippedNow());
                        else
                            dogAnimator.ShowAnimation(DogAnimations.SleepIdle, true);
                    }
                }
                else
                {
                    // Not saved asleep: a grounded dog is still put to sleep in place, and one in
                    // the air gets an idle pose.
                    if (!DogBehaviour.instance.InAir())
                    {
                        RestorePerSecond = PlayerController.Instance.transform.position.y > 0.8 ? EnergyController.RES_IN_SEC : EnergyController.RES_IN_SEC;
                        FinishBlockedSleep(false);
                    }
                    else
                    {
                        RestorePerSecond = PlayerController.Instance.transform.position.y > 0.8 ? EnergyController.RES_IN_SEC : EnergyController.RES_IN_SEC;
                        DogBehaviour.instance.state = MovementState.Idle;
                        DogBehaviour.instance.dogAnimator.ShowIdle(DogBehaviour.instance.dogAnimator.FlippedNow());
                    }
                }

                if (!skipEnergy)
                {
                    // Energy is the rate times the rounded seconds since the saved time: a rate of
                    // 0.02 over 300 s gives 6. Before EnergyController has loaded, the amount
                    // waits for its next timer tick.
                    if (Singleton<EnergyController>.Instance.loaded)
                        Singleton<EnergyController>.Instance.AddEnergy((RestorePerSecond * Mathf.Round((float)(DateTime.UtcNow - sleepData.DateTimeValue).TotalSeconds)), false);
                    else
                        Singleton<EnergyController>.Instance.AddEnergyInNextTimerIteration = (RestorePerSecond * Mathf.Round((float)(DateTime.UtcNow - sleepData.DateTimeValue).TotalSeconds));
                }

                if (notFirstInit == false)
                {
                    notFirstInit = true;
                }

                // Runs after every branch above, so the dog ends in the sleep pose even when an
                // idle pose was just set.
                dogAnimator.ShowAnimation(DogAnimations.SleepIdle, true);
            }
            else
            {
                // No saved sleep row, so the dog simply idles.
                dogAnimator.ShowIdle(dogAnimator.FlippedNow());
            }
        }
        else
        {
            //Останавливаем собаку при паузе
            if (!DogBehaviour.instance.InAir() && DeathContoller.Instance.IsAlive)
            {
                // On pause a grounded, living dog is put to sleep in place unless it already
                // sleeps.
                InterfaceController.instance.TopPanelHide(true);
                if (!IsSleeping)
                {
                    SleepTime = DateTime.UtcNow;
                    this.EnergyController.timer.gameObject.SetActive(true);
                    IsSleepingHouse = false;
                    FinishBlockedSleep();
                }

                // If sleep did not start, no push is scheduled.
                if (!IsSleeping) return;

                float RestorePerSecond = 0;
                if (IsSleepingHouse)
                    RestorePerSecond = EnergyController.RES_IN_SEC;
                else
                    RestorePerSecond = PlayerController.Instance.transform.position.y > 0.8 ? EnergyController.RES_IN_SEC : EnergyController.RES_IN_SEC;

                if (RestorePerSecond == 0) return;

                float havenoEnergy = Singleton<EnergyController>.Instance.GetHavenoEnergy();

                // Seconds needed to refill the missing energy: 30 missing at 0.02 per second gives
                // 1500 s, which is over the 900 s limit, so a push is sent.
                long seconds = (long)((havenoEnergy / RestorePerSecond));

                if (seconds > 900L)
                {
                    PushNotifyController.instance.SendSleepPush(seconds);
                }
            }
        }
    }

    void WakeUpQuestAction()
    {
        if (wakeupAction != null)
            wakeupAction();
    }

    public void SleepFromButton()
    {
        // Blocked while ItemPanelController.blockAnything is set.
        if (ItemPanelController.blockAnything) return;

        if (IngameTutorial.instance != null)
            IngameTutorial.instance.OnSleepByButton();

        Sleep();
    }

    public void Sleep()
    {
        SleepTime = DateTime.UtcNow;

        IsSleepingHouse = true;
        IsSleeping = true;

        if (dogBehaviour.transform.position.y <= 0f)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.SLEEP_UNDERGROUND, 1);
        }

        this.EnergyController.timer.gameObject.SetActive(true);

        SoundsController.instance.PlaySoundSecondary(AudioTypes.SLEEP_IN);
        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SLEEP);
        Invoke("SoundSleepingEnable", 0.756f);

        InterfaceController temp = InterfaceController.instance;
        if (temp != null && temp.kennelTrigger.isShowed)
        {
            temp.kennelTrigger.HideSound(true);
        }

        // Hides the player body and moves it to CameraPosition.
        Singleton<PlayerController>.Instance.Sleep();

        if (temp != null)
        {
            temp.TopPanelHide(false);
        }
    }

    public void WakeUp()
    {
        // Restores the sleep trigger if it had fired.
        if (SleepTrigger.triggered) SleepTrigger.Show();
        IsSleeping = false;
        this.EnergyController.timer.gameObject.SetActive(false);
        SoundsController.instance.PlaySoundSecondary(AudioTypes.SLEEP_OUT);

        if (this.Button.gameObject.activeInHierarchy)
        {
            this.Button.Hide();
        }

        // Element 0 decides for the whole buy-button array.
        if (SleepEnergyBuyButtons[0].gameObject.activeInHierarchy)
        {
            for (int i = 0; i < SleepEnergyBuyButtons.Length; i++)
            {
                SleepEnergyBuyButtons[i].Hide();
            }
        }

        if (this.UnlimEnergyButton.gameObject.activeInHierarchy)
        {
            this.UnlimEnergyButton.Hide();
        }

        // Spawn restores the body and its idle pose; the position stays at CameraPosition.
        Singleton<PlayerController>.Instance.Spawn();

        InterfaceController.instance.TopPanelShow(false);
    }

    public void NewSave()
    {
        Save();
    }

    public bool CanShowVideo()
    {
        // Allowed when no video is recorded or the last one was more than 4 hours ago, an ad is
        // ready and the dog is not in the house: 4.5 hours after the last video passes, 3 does
        // not.
        if ((this.lastVideoTimeData == null || (DateTime.UtcNow - (this.lastVideoTimeData.DateTimeValue)).TotalHours > 4) && InGameAdController.IsReady() && !IsSleepingHouse)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnShowVideoFinish()
    {
        if (this.lastVideoTimeData == null)
        {
            // Kept in memory for now; the database write waits for Save through needSave.
            this.lastVideoTimeData = new DBParametrData(4100) {DateTimeValue = DateTime.UtcNow};
        }
        else
        {
            this.lastVideoTimeData.DateTimeValue = DateTime.UtcNow;
        }

        this.needSave = true;
    }

    public KennelSticker sleepADKennel;
    public void ShowAd()
    {
        if (!CanShowVideo())
            return;

        InGameAdController.ShowAd(ResultCallback);
    }

    private void ResultCallback(bool showResult)
    {
        Hashtable eventParams = new Hashtable();
        // The result is reported either way, but the 7.5 energy and hiding the sticker happen only
        // for a rewarded view.
        eventParams.Add("Awarded", showResult);
        GameCenterController.ReportEvent("VIDEO_SHOW", eventParams);

        if (showResult)
        {
            this.OnShowVideoFinish();
            Singleton<EnergyController>.Instance.AddEnergy(7.5f, true);
            this.sleepADKennel.Hide();
        }
    }

    public void TryShowVideo()
    {
        if (this.CanShowVideo() && !this.sleepADKennel.gameObject.activeInHierarchy)
            this.sleepADKennel.Show();
    }

    public Animation buttonAnimation;
    public void HouseBlink()
    {
        // A blink already playing is not restarted.
        if (this.buttonAnimation.isPlaying)
        {
            return;
        }

        this.buttonAnimation.Play("RespButtonBlink");
    }
}
