/*
 * Runs a purchase popup with six content modes (store, energy, action offer, end game, daily bonus
 * and scroll action) on top of AbstractWindow<DonatPopup>. Each entry point picks a mode through
 * SetMode, which activates the matching content root and sets the localized title, and then fills
 * that content. Show always sets the store mode first, so callers set their own mode after it.
 * Store prices arrive through FillBillingProducts and are cached for later labels. Finished
 * purchases come back through the static FinishBuy, which routes them by store id. The Spine
 * animations In_big and Out_big gate Hide and BuyAction, and Hide deactivates the object one
 * second later.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using System.Linq;
using VoxelBusters.NativePlugins;

public class DonatPopup : AbstractWindow<DonatPopup>
{        
    public SkeletonAnimation animation;
    public Animator closeButton;

    public DonatWindowElement[] elements;

    public AbstractItem[] items;
    public GameObject energyContent;
    public GameObject donatContent;
    public GameObject actionContent;
    public GameObject endGameContent;
    public GameObject bonusContent;
    public GameObject scrollActionContent;
    public UnityEngine.UI.Text endGamePriceOne;
    public UnityEngine.UI.Text endGamePriceTwo;
    public MoneyHelpBehaviour firstPriceObject;
    public MoneyHelpBehaviour secondPriceObject;
    public UnityEngine.UI.Text title;

    public UnityEngine.UI.Text actionCrystalsCount;
    public UnityEngine.UI.Text actionPrice;
    public UnityEngine.UI.Image actionWear;
    public GameObject actionWearPanel;
    public GameObject actionEnergyPanel;
    public GameObject screenBlocker;
    public GameObject adObject;

    [Header("Scroll actions")]
    public ActionScrollBehaviour[] scrolls;

    public GameObject sa_doubleAward;
    public GameObject sa_singleAward;

    public Transform sa_doubleParentTop;
    public Transform sa_doubleParentBottom;

    public GameObject sa_doubleWear;
    public UnityEngine.UI.Image sa_doubleWearImage;

    public GameObject sa_doubleEnergy;
    public UnityEngine.UI.Text sa_doubleEnergyText;

    public GameObject sa_doubleCrystals;
    public UnityEngine.UI.Text sa_doubleCrystalsText;

    public UnityEngine.UI.Text sa_doublePrice;
    public UnityEngine.UI.Image sa_doubleScrollImage;

    public GameObject sa_singleCrystals;
    public UnityEngine.UI.Text sa_singleCrystalsText;

    public GameObject sa_singleEnergy;
    public UnityEngine.UI.Text sa_singleEnergyText;

    public UnityEngine.UI.Text sa_singlePrice;
    public UnityEngine.UI.Image sa_singlebigScrollImage;

    /// <summary>
    /// Set by ShowAsScroll and checked by FinishBuy. scrollWear is resolved in UpdateInfoScroll and
    /// reused when the scroll purchase completes.
    /// </summary>
    ActionScrollBehaviour currentScroll = null;
    AbstractItem scrollWear = null;

    /// <summary>
    /// Filled by FillBillingProducts and null until a non-empty list arrives. Price lookups are
    /// skipped while it is null.
    /// </summary>
    BillingProduct[] billingProducts = null;
    public GameObject[] donatAvailable;
    public GameObject[] donatNotAvailable;
    public GameObject[] donatNotEnabled;
        
    public Sprite crystalSprite;
    
    ActionBehaviour action;

    public Sprite BonusPBACtiveSprite;

    public UnityEngine.UI.Image[] pbElements;
    public UnityEngine.UI.Image dailyBonusItem;
    public GameObject dailyBonusCountGO;
    public UnityEngine.UI.Text dailyBonusItemCount;

    DonatType currentMode;
    /// <summary>
    /// Static guard checked by BuyScrollAction, reset to false whenever the popup is disabled.
    /// </summary>
    static bool buyedInLastOPen = false;

    /// <summary>
    /// False after ForceShow. In that state OnHide skips the base window handling and
    /// OnApplicationPause deactivates the object directly.
    /// </summary>
    bool aswindows = true;

    public DonatPopup()
    {
        // Registered on construction, so the static FinishBuy can reach the instance through
        // Singleton<DonatPopup>.Instance.
        Singleton<DonatPopup>.Instance = this;
    }

    void Awake()
    {
        // Pairs elements with items by index, so elements needs at least as many entries as items.
        // ShowAsScroll and ShowAsAction call Awake again, which repeats this setup.
        for (int i = 0; i < items.Length; i++)
        {
            elements[i].Init(items[i]);
        }
        BillingController.instance.FillDonatSettings(this);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        BillingController.OnChangePurchaisenowProperty += OnChangePurchaisenowProperty;
        // OnDisable stops this coroutine with StopAllCoroutines, so each enable leaves one running
        // loop.
        StartCoroutine(PauseEnum());
    }
    IEnumerator PauseEnum()
    {
        while (true)
        {
            yield return 0;
            if (animation.state != null)
            {
                // Adds the unscaled frame time multiplied by (1 − timeScale). At timeScale 0 that
                // is the full frame time, at 0.25 three quarters of it and at 1 nothing, so the
                // popup keeps animating while the game is slowed or paused.
                animation.state.Update(Time.unscaledDeltaTime * (1f - Time.timeScale));                
            }
        }
    }
    public override void OnDisable()
    {
        base.OnDisable();

        buyedInLastOPen = false;
        BillingController.OnChangePurchaisenowProperty -= OnChangePurchaisenowProperty;
        screenBlocker.SetActive(false);
        // Disabling resets the static guard, unsubscribes, and clears the blocker and the native
        // activity indicator.
        Handheld.StopActivityIndicator();
        StopAllCoroutines();
    }
    void OnChangePurchaisenowProperty(bool b)
    {
        // While a purchase is in progress, the blocker covers the screen and the native activity
        // indicator runs.
        screenBlocker.SetActive(b);
        if (b)
        {
            Handheld.StartActivityIndicator();
        }
        else
        {
            Handheld.StopActivityIndicator();
        }
    }
    protected override void ContinueShow()
    {
        aswindows = true;

        gameObject.SetActive(true);
        
        // Restarts In_big from its first frame. If the skeleton state does not exist yet, the
        // skeleton is initialized and advanced 0.01 s instead.
        if(animation.state != null)
        {
            animation.state.ClearTrack(0);
            animation.state.SetAnimation(0, "In_big", false);
            animation.state.GetCurrent(0).TrackTime = 0;
            animation.state.Update(0);
        }
        else
        {
            animation.Initialize(true);
            animation.AnimationName = "In_big";
            animation.Update(0.01f);            
        }
        // The ad slots are refreshed every time the popup opens.
        InitADSlot();
    }
    protected override void OnForceClose()
    {
        // A scroll-action popup ignores forced closes.
        if(currentMode == DonatType.SCROll_ACTION)
        {
            return;
        }
        // Rewinds the skeleton to the first frame of In_big and reinitializes it before the base
        // close runs.
        animation.Initialize(true);
        animation.state.SetAnimation(0, "In_big", false);
        animation.state.GetCurrent(0).TrackTime = 0;
        animation.state.Update(0);
        animation.Initialize(true);
        base.OnForceClose();
    }
    public override void Hide()
    {
        if(animation.AnimationName != null)
        {
            // Hide is ignored while In_big or Out_big is still playing, so a popup that is opening
            // or already closing is left alone.
            if (animation.AnimationName.Equals("In_big") || animation.AnimationName.Equals("Out_big"))
            {
                if (!animation.state.GetCurrent(0).IsComplete)
                {
                    return;
                }                
            }
        }
        base.Hide();
        closeButton.Play("Out");
        if(animation.state == null)
        {
            animation.Initialize(true);
        }
        animation.state.ClearTrack(0);
        animation.state.SetAnimation(0, "Out_big", false);
        // Disable runs after 1 s, which lets Out_big play before OnHide runs and the object is
        // deactivated.
        Invoke("Disable", 1f);                
    }
    void SetMode(DonatType type)
    {
        currentMode = type;
        // Only the content root matching type stays active. An unknown type throws after every
        // root has been switched off.
        energyContent.SetActive(type == DonatType.ENERGY);
        donatContent.SetActive(type == DonatType.DONAT);
        actionContent.SetActive(type == DonatType.ACTION);
        endGameContent.SetActive(type == DonatType.END_GAME);
        bonusContent.SetActive(type == DonatType.BONUS);
        scrollActionContent.SetActive(type == DonatType.SCROll_ACTION);
        switch(type)
        {
            case DonatType.DONAT:
                title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Donat.Title");
                // The store mode shows the ad object only when an in-game ad is ready.
                adObject.SetActive(InGameAdController.IsReady());
                break;
            case DonatType.ENERGY:
                title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Donat.TitleEnergy");
                break;
            case DonatType.ACTION:
                title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Donat.Action");
                break;
            case DonatType.END_GAME:
                title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.MoneyForNL.Title");
                break;
            case DonatType.BONUS:
                // The day combo is zero-based, so combo 2 gives a title for day 3.
                title.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.DailyBonus.Title"), (DailyBonusController.instance.GetDayCombo() + 1));

                UpdateBonusInfo();
                break;
            case DonatType.SCROll_ACTION:
                title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Kennel.Sticker6");
                break;
            default:
                throw new System.ArgumentOutOfRangeException("type", type, null);
        }
    }
    public void ShowAsScroll(ActionScrollBehaviour scroll)
    {
        DogBehaviour.instance.StopDog(DogStopReason.Just, false);
        currentScroll = scroll;

        // Order matters: Show sets the store mode, so SetMode for the scroll comes after it, and
        // UpdateInfoScroll needs currentScroll to be set already.
        Awake();
        Show();
        SetMode(DonatType.SCROll_ACTION);
        UpdateInfoScroll();
    }
    void UpdateInfoScroll()
    {
        // Reward kinds are bits of the scroll's type. Wear counts only when WearController still
        // returns an unsold item for the scroll's buff.
        bool hasEnergy = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.ENERGY) == ActionScrollBehaviour.ActionScrollTypes.ENERGY;
        bool hasWear = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.WEAR) == ActionScrollBehaviour.ActionScrollTypes.WEAR;
        bool hasCrystals = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.CRYSTALS) == ActionScrollBehaviour.ActionScrollTypes.CRYSTALS;

        if(hasWear)
        {
            scrollWear = WearController.Instance.GetNotSoldItemByBuff(currentScroll.buff);
            hasWear = scrollWear != null;
        }

        // Two or more rewards use the double layout. One or none use the single layout, which has
        // no wear slot.
        if ((hasEnergy && hasWear) || (hasWear && hasCrystals) || (hasCrystals && hasEnergy))
        {
            sa_doubleAward.SetActive(true);
            sa_singleAward.SetActive(false);

            sa_doubleEnergy.SetActive(hasEnergy);
            sa_doubleCrystals.SetActive(hasCrystals);
            sa_doubleWear.SetActive(hasWear);

            if (hasEnergy)
            {
                // Energy goes to the bottom slot when crystals are shown too, and to the top slot
                // otherwise. After reparenting, its local position is zeroed and its scale set to
                // 100×100.
                sa_doubleEnergy.transform.SetParent(hasCrystals ? sa_doubleParentBottom : sa_doubleParentTop);
                sa_doubleEnergy.transform.localPosition = Vector3.zero;
                sa_doubleEnergy.transform.localScale = new Vector3(100, 100, 1);
                sa_doubleEnergyText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("ZDAYS"), currentScroll.energyDays);
            }

            if (hasCrystals)
            {
                sa_doubleCrystalsText.text = currentScroll.crystalsCount.ToString();
            }

            if(hasWear)
            {
                sa_doubleWearImage.sprite = scrollWear.GetIcon();
                // The aspect-ratio fitter gets the sprite bounds' width over height, so a 2×1
                // sprite gives 2.
                sa_doubleWearImage.gameObject.GetComponent<UnityEngine.UI.AspectRatioFitter>().aspectRatio = sa_doubleWearImage.sprite.bounds.size.x / sa_doubleWearImage.sprite.bounds.size.y;
            }

            if (billingProducts != null)
            {
                for (var i = 0; i < billingProducts.Length; i++)
                {
                    // The last product whose id matches sets the label as "Price Symbol". With no
                    // match, the label keeps its earlier text.
                    if (billingProducts[i].ProductIdentifier == currentScroll.storeID)
                    {
                        sa_doublePrice.text = billingProducts[i].Price.ToString() + " " + billingProducts[i].CurrencySymbol;
                    }
                }
            }

            sa_doubleScrollImage.sprite = currentScroll.icon;
        }
        else
        {
            sa_doubleAward.SetActive(false);
            sa_singleAward.SetActive(true);

            sa_singleEnergy.SetActive(hasEnergy);
            sa_singleCrystals.SetActive(hasCrystals);

            sa_singlebigScrollImage.sprite = currentScroll.icon;

            if (hasEnergy)
            {
                sa_singleEnergyText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("ZDAYS"), currentScroll.energyDays);
            }

            if (hasCrystals)
            {
                sa_singleCrystalsText.text = currentScroll.crystalsCount.ToString();
            }

            if (billingProducts != null)
            {
                for (var i = 0; i < billingProducts.Length; i++)
                {
                    if (billingProducts[i].ProductIdentifier == currentScroll.storeID)
                    {
                        sa_singlePrice.text = billingProducts[i].Price.ToString() + " " + billingProducts[i].CurrencySymbol;
                    }
                }
            }
        }
    }
    public void BuyScrollAction()
    {
        if(buyedInLastOPen)
        {
            return;
        }
        // The scroll starts the purchase itself. Completion returns through FinishBuy, which calls
        // OnFinishBuyScroll.
        currentScroll.OnBuy(true);
    }
    void OnFinishBuyScroll()
    {
        // Recomputes the reward flags and reuses scrollWear from UpdateInfoScroll, so that method
        // must have run for this scroll before the purchase completes.
        bool hasEnergy = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.ENERGY) == ActionScrollBehaviour.ActionScrollTypes.ENERGY;
        bool hasWear = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.WEAR) == ActionScrollBehaviour.ActionScrollTypes.WEAR;
        bool hasCrystals = (currentScroll.type & ActionScrollBehaviour.ActionScrollTypes.CRYSTALS) == ActionScrollBehaviour.ActionScrollTypes.CRYSTALS;

        if (hasWear)
        {
            hasWear = scrollWear != null;
        }

        if (hasCrystals)
        {
            CrystalController.Instance.AddCrystals(currentScroll.crystalsCount);
        }

        if(hasWear)
        {
            WearController.Instance.SetWearAsBoughtAndPutOn(scrollWear as WearBehaviour);
        }

        if(hasEnergy)
        {
            EnergyController.Instance.OnBuyUnlimEnergy(currentScroll.energyDays);
        }
        Hide();
    }
    public void Share()
    {
        try
        {
            if (!Facebook.Unity.FB.IsLoggedIn)
            {
                // The social flag is raised before login or sharing. OnShare, the failed-login
                // path in Callback or the catch below lowers it again.
                SocialWindowsController.instance.IS_SOCIAL_OPENED = true;
                Facebook.Unity.FB.LogInWithPublishPermissions(new System.Collections.Generic.List<string>() { "publish_actions" }, Callback);                
            }
            else
            {
                SocialWindowsController.instance.IS_SOCIAL_OPENED = true;
                ShareResult();
            }

        }
        catch (System.Exception ex)
        {
            // Any error during login or sharing is logged, the flag is lowered and the popup is
            // hidden.
            Debug.LogException(ex);
            SocialWindowsController.instance.IS_SOCIAL_OPENED = false;
            Hide();
        }
    }
    private void Callback(Facebook.Unity.ILoginResult result)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            // The login achievement is counted whenever login succeeded, before sharing starts.
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.FBLOGIN, 1);
        }
        try
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                // Returns without clearing the social flag; OnShare clears it once sharing ends.
                ShareResult();
                return;
            }
            else
            {
                // A failed login closes the popup.
                Hide();
            }
        }
        catch(System.Exception ex)
        {
            Debug.LogException(ex);
            Hide();
        }
        SocialWindowsController.instance.IS_SOCIAL_OPENED = false;
    }
    public void ShareResult()
    {
        FBController.ShareResult(OnShare);        
    }
    void OnShare(Facebook.Unity.IShareResult result)
    {
        SocialWindowsController.instance.IS_SOCIAL_OPENED = false;
        if (result.Cancelled)
        {
            return;
        }

        // A completed share stores shareDialog = 1 in PlayerPrefs and grants the share award item
        // before the popup closes.
        PlayerPrefs.SetInt("shareDialog", 1);
        WearController.Instance.GetShareAwardItem();
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.FBSHARE, 1);
        SocialWindowsController.instance.WindowSuccess();
        Hide();
    }
    public void RateUs()
    {
        // Asks the native plugin to request an app store review now.
        NPBinding.Utility.RateMyApp.AskForReviewNow();
    }
    public override void OnHide()
    {
        // Popups opened through ForceShow skip the base hide handling.
        if(!aswindows)
        {
            return;
        }
        base.OnHide();
    }
    void Disable()
    {
        OnHide();
        gameObject.SetActive(false);        
    }
    public void ForceShow(DonatType type)
    {
        // Calls ContinueShow directly, which skips the blockAnything check in Show. aswindows is
        // set to false afterwards because ContinueShow sets it to true.
        SetMode(type);
        ContinueShow();
        if (openSound != AudioTypes.NONE)
        {
            SoundsController.instance.PlaySoundUI(openSound);
        }
        aswindows = false;
    }
    public override void OnApplicationPause(bool val)
    {
        // Only a pause (val true) reaches the close logic, and not in scroll mode or while an ad
        // or a purchase is running.
        if(currentMode == DonatType.SCROll_ACTION)
        {
            return;
        }
        if (!val)
        {
            return;
        }
        if (InGameAdController.IsADShowing() || BillingController.PurchaseNow)
        {
            return;
        }
        if(aswindows)
        {
            base.OnApplicationPause(val);
        }
        else
        {
            // A force-shown popup is just deactivated, without the base pause handling.
            gameObject.SetActive(false);
        }
    }
    public void FillBillingProducts(BillingProduct[] regProductsList)
    {
        DonatWindowElement dwElement = null;
        // A null or empty list is ignored, which keeps any products cached earlier.
        if (regProductsList == null || regProductsList.Length == 0)
        {
            return;
        }
        billingProducts = regProductsList;
        for (var i = 0; i < regProductsList.Length; i++)
        {
            // Each product goes to the element whose item has the same store id. Unmatched
            // products are tried against the two end-game price objects.
            dwElement = elements.FirstOrDefault<DonatWindowElement>(element => element.item.storeID.Equals(regProductsList[i].ProductIdentifier));
            if (dwElement != null)
            {
                dwElement.SetBillingInfo(regProductsList[i]);
            }
            else
            {
                if (firstPriceObject.storeID == regProductsList[i].ProductIdentifier)
                {
                    endGamePriceOne.text = regProductsList[i].Price.ToString() + " " + regProductsList[i].CurrencySymbol;
                }
                else if (secondPriceObject.storeID == regProductsList[i].ProductIdentifier)
                {
                    endGamePriceTwo.text = regProductsList[i].Price.ToString() + " " + regProductsList[i].CurrencySymbol;
                }
            }
        }
    }
    public static void FinishBuy(string storeID)
    {
        // Routing order: the open scroll first, then a non-action donat item from the inventory,
        // then the two price objects, and finally ActionsController for anything left, including
        // action items.
        if(Singleton<DonatPopup>.Instance.currentScroll != null && Singleton<DonatPopup>.Instance.currentScroll.storeID == storeID)
        {
            Singleton<DonatPopup>.Instance.OnFinishBuyScroll();
            return;
        }
        
        AbstractItem item = Singleton<InventoryItemsController>
            .Instance
            .GetDonatItems()
            .FirstOrDefault<AbstractItem>(item1 => storeID.Equals(item1.storeID));
        if (item != null && item as ActionBehaviour == null)
        {
            item.FinishBuy();
        }
        else
        {
            if(Singleton<DonatPopup>.Instance.firstPriceObject.storeID == storeID)
            {
                Singleton<DonatPopup>.Instance.firstPriceObject.FinishBuy();                
            }
            else if (Singleton<DonatPopup>.Instance.secondPriceObject.storeID == storeID)
            {
                Singleton<DonatPopup>.Instance.secondPriceObject.FinishBuy();
            }
            else
            {
                Singleton<ActionsController>.Instance.OnBuy(storeID);
            }
        }
    }
    public void BuyHelpDev(MoneyHelpBehaviour help)
    {
        // The MoneyHelpBehaviour starts its own purchase. FinishBuy later calls its FinishBuy when
        // the store id matches.
        help.OnBuy(true);
    }
    public void InitADSlot()
    {
        // With an ad provider ready, either the available or the not-available objects show,
        // depending on CanShowDonatAD. Without a provider, only the not-enabled objects show.
        bool AdReady = CrystalController.Instance.CanShowDonatAD();

        if (InGameAdController.IsReady())
        {
            for (int i = 0; i < donatAvailable.Length; i++)
            {
                donatAvailable[i].SetActive(AdReady);
            }
            for (int i = 0; i < donatNotAvailable.Length; i++)
            {
                donatNotAvailable[i].SetActive(!AdReady);
            }
            for (int i = 0; i < donatNotEnabled.Length; i++)
            {
                donatNotEnabled[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < donatAvailable.Length; i++)
            {
                donatAvailable[i].SetActive(false);
            }
            for (int i = 0; i < donatNotAvailable.Length; i++)
            {
                donatNotAvailable[i].SetActive(false);
            }
            for (int i = 0; i < donatNotEnabled.Length; i++)
            {
                donatNotEnabled[i].SetActive(true);
            }
        }
    }
    public void ShowAd()
    {
        // Does nothing when CanShowDonatAD refuses. Otherwise the ad's result goes to
        // ResultCallback.
        if (!CrystalController.Instance.CanShowDonatAD())
        {
            return;
        }
        InGameAdController.ShowAd(ResultCallback);
    }
    void ResultCallback(bool showResult)
    {
        Debug.Log(showResult);
        string eventId = "VIDEO_SHOW";
        var eventValues = new System.Collections.Hashtable();
        // Every result is reported as a VIDEO_SHOW event with an Awarded flag. Only a successful
        // view credits the ad, shows one crystal on the award screen and refreshes the slots.
        eventValues.Add("Awarded", showResult);
        GameCenterController.ReportEvent(eventId, eventValues);
        if (showResult)
        {
            CrystalController.Instance.OnShowAD();
            InterfaceController.instance.awardScreen.Show(crystalSprite, 1);
            InitADSlot();
        }
    }
    public void ShowAsEnergy()
    {
        ForceShow(DonatType.ENERGY);
    }
    public void ShowAsAction(ActionBehaviour action)
    {
        this.action = action;

        Awake();
        Show();
        SetMode(DonatType.ACTION);
        // Energy actions show the energy panel. Other actions show the wear item from
        // ActionsController, with its aspect ratio applied.
        if(action.isEnergy)
        {
            actionWearPanel.SetActive(false);
            actionEnergyPanel.SetActive(true);
        }
        else
        {
            actionWearPanel.SetActive(true);
            actionEnergyPanel.SetActive(false);
            actionWear.sprite = ActionsController.Instance.GetWearForAction().icon;
            actionWear.GetComponent<UnityEngine.UI.AspectRatioFitter>().aspectRatio = actionWear.sprite.bounds.size.x / actionWear.sprite.bounds.size.y;
        }
        actionCrystalsCount.text = action.crystalsCount.ToString();
        // The label shows 0$ until a cached product with the action's store id is found.
        actionPrice.text = "0$";
        if(billingProducts == null)
        {
            return;
        }
        BillingProduct product = billingProducts.FirstOrDefault<BillingProduct>(billingProduct => billingProduct.ProductIdentifier == action.storeID);
        if(product == null)
        {
            return;
        }
        actionPrice.text = product.Price + string.Empty + product.CurrencySymbol;
    }
    public void Show(DonatType type)
    {
        Show();
        SetMode(type);
    }
    public override void Show()
    {
        // Nothing opens while ItemPanelController.blockAnything is set. Otherwise the store mode
        // is the default.
        if (ItemPanelController.blockAnything)
        {
            return;
        }
        base.Show();        
        SetMode(DonatType.DONAT);
    }
    public void BuyAction()
    {        
        // Purchase is refused while Out_big is still playing.
        if(animation.AnimationName == "Out_big")
        {
            if (!animation.state.GetCurrent(0).IsComplete)
            {
                return;
            }
        }

        BillingController.instance.BuyItem(action.storeID);
    }
    public void GetDailyBonus()
    {
        DailyBonusController.instance.OnGetBonus();
        Hide();
    }
    public override bool IsPopupCanvasPopup()
    {
        return false;
    }
    void UpdatePB()
    {
        int combo = DailyBonusController.instance.GetDayCombo();
        // Marks days 0 through combo as active, capped at MAX_DAY, so combo 2 lights elements 0, 1
        // and 2. Other elements keep their current sprite.
        for (int i = 0; i < DailyBonusController.MAX_DAY && i <= combo; i++)
        {
            pbElements[i].sprite = BonusPBACtiveSprite;
        }
    }
    void UpdateBonusInfo()
    {
        AbstractItem item = DailyBonusController.instance.GetItem();
        dailyBonusItem.sprite = item.GetIcon();
        dailyBonusItem.GetComponent<UnityEngine.UI.AspectRatioFitter>().aspectRatio = dailyBonusItem.sprite.bounds.size.x / dailyBonusItem.sprite.bounds.size.y;
        // The count badge shows only when there is more than one unit and the item is crystals or
        // gold.
        dailyBonusCountGO.SetActive(DailyBonusController.instance.GetItemCount() > 1 && (item == InventoryItemsController.Instance.crystalItem || item == InventoryItemsController.Instance.GoldAsGood.useableItem));
        dailyBonusItemCount.text = DailyBonusController.instance.GetItemCount().ToString();
        UpdatePB();
    }
}
