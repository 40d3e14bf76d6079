/*
 * Coordinates the main UI. It tracks which popup windows are open, slides the top and bottom panel
 * animators in and out, and runs one pending callback when the top panel's hide animation ends.
 * Windows report opening and closing through RegisterOpenedValue, which updates the open list,
 * raises OnOpenWindow or OnCloseWindow and recomputes the popup raycast blockers in
 * OnChangeWindows. InterfacePanel detects the end of the top panel's Hide state and calls
 * OnAnimationFinish. That method either runs the stored callback or, with no window open, shows
 * the kennel trigger. The static instance is set in OnEnable, so other classes can reach the
 * controller only after it is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class InterfaceController : MonoBehaviour {
    public Animator topPanel;
    public Animator bottomPanel;
    /// <summary>
    /// True while the bottom panel is hidden or hiding. Both animated directions use the same
    /// Switch trigger, so this flag is what stops a repeated call from toggling the panel back.
    /// </summary>
    bool bottomHided;
    public UniversalAlertWindow UniversalAlertWindow;
    public MultipleTrigger kennelTrigger;
    public event Action OnOpenedWindowHide;

    /// <summary>
    /// Set on every OnEnable, so the most recently enabled controller wins. Start reads popupCanvas
    /// through it.
    /// </summary>
    public static InterfaceController instance;


    public Transform uiArrowsParent;
    public CanvasGroup uiArrowsParentAlphaGroup;
    public NoGoldCloudBehaviour noGoldCloud;

    public Canvas mainUiCanvas;
    public Canvas popupCanvas;

    public RectTransform stickerTutorialArrow;

    /// <summary>
    /// Places the arrow at the sticker's anchored position plus its parent's, and only one parent
    /// level is added. For example, a sticker at (10, 0) inside a parent at (100, 50) puts the
    /// arrow at (110, 50).
    /// </summary>
    public void ShowTutorialArrow(StickerTutorial sticker){

        stickerTutorialArrow.gameObject.SetActive(true);
        stickerTutorialArrow.anchoredPosition
            = sticker.GetComponent<RectTransform>().anchoredPosition
            + sticker.transform.parent.GetComponent<RectTransform>().anchoredPosition
            ;
    }

    void Awake()
    {
        UniversalAlertWindow.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        instance = this;
    }

    public void ForceHide()
    {
    }
    /// <summary>
    /// Only the two popup disablers are driven here, from OnChangeWindows.
    /// </summary>
    public RaycastDisabler PopupAlertUIRD, PopupUIRD, TouchRD, MainUIRD;
    /// <summary>
    /// Entries are added without a duplicate check, and List.Remove drops one entry. A window
    /// registered open twice therefore needs two closes before the list is empty.
    /// </summary>
    List<GameObject> openedWindows = new List<GameObject>();
    public RollAwardScreen awardScreen;
    public HelpDevAlert helpDevAwardAlert;
    System.Action _callback;
    System.Action callback
    {
        get { return _callback; }
        set { _callback = value; }
    }

    /// <summary>
    /// The callback is stored before any animation starts, and only OnAnimationFinish runs it,
    /// once. A forced Show or Hide clears it, so it never fires. With the top panel already in the
    /// asked state no animation ends, so the callback runs at once instead.
    /// </summary>
    public void SetActiveBackGroundElements(bool value, System.Action callback)
    {
        // Only the top panel is compared. Value true means show, so with topHided false the panel
        // is already shown and the callback runs at once; the bottom panel's state plays no part.
        bool already = topHided != value;
        this.callback = already ? null : callback;
        if (value)
        {
            TopPanelShow(false);
        }
        else
        {

            TopPanelHide(false);
        }
        if (value)
        {
            DownPanelShow(false);
        }
        else
        {
            DownPanelHide(false);
        }
        if (already && callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Starts true. Start sets it false and snaps the panel to Shown when SleepController reports
    /// not sleeping and DeathContoller reports alive.
    /// </summary>
    bool topHided = true;
    public void OnAnimationFinish()
    {
        if(callback != null)
        {
            // Cleared before it runs, so a callback that stores a new one keeps it.
            System.Action pending = callback;
            callback = null;
            pending();
            return;
        }

        // With any window open, or while the top panel plays Hide forward, the kennel trigger is
        // left alone. It is shown only when triggered, not sleeping and alive.
        if (IsAnyWindowsOpened())
        {
            return;
        }
        if (kennelTrigger != null && kennelTrigger.triggered && !SleepController.Instance.IsSleeping && DeathContoller.Instance.IsAlive)
        {
            kennelTrigger.Show();
        }
    }

	void Start () {


        if (SleepController.Instance != null)
        {
            // The arrow group is invisible while sleeping and fully visible otherwise.
            uiArrowsParentAlphaGroup.alpha = SleepController.Instance.IsSleeping ? 0 : 1;
        }
        if (!SleepController.Instance.IsSleeping && DeathContoller.Instance.IsAlive)
        {
            topHided = false;
            topPanel.Play("Shown");
            // Updating the animator right after Play applies the Shown pose in this frame.
            topPanel.Update(Time.deltaTime);
        }

        // The drag threshold scales with the popup canvas, e.g. a scale factor of 2 gives 10
        // pixels. The factor is truncated to int first, so 1.5 becomes 1 and gives 5; a factor
        // below 1 counts as 1.
        EventSystem.current.pixelDragThreshold = 5 * Mathf.Max(1, (int)instance.popupCanvas.scaleFactor);
        // Sets the popup blockers to match the initial window, pause and comics state.
        OnChangeWindows();
    }

    void OnApplicationPause(bool value)
    {
        // When sleep on pause is not allowed, pausing with the social window open only forces the
        // top panel shown. Otherwise, pausing while alive forces the bottom panel shown.
        if (!SleepController.CanSleepOnPause())
        {
            if (value && SocialWindowsController.instance.IS_SOCIAL_OPENED)
            {
                TopPanelShow(true);
            }
            
            return;
        }

        if (value && DeathContoller.Instance.IsAlive)
        {
            DownPanelShow(true);
        }
    }
   

    /// <summary>
    /// Вызывается когда открылось любое окно из любого места
    /// </summary>
    public event Action OnOpenWindow;
    /// <summary>
    /// Вызывается когда закрылось любое окно из любого места
    /// </summary>
    public event Action OnCloseWindow;

    /// <summary>
    /// With value true, go is registered as open and OnOpenWindow is raised. With false, one entry
    /// is removed if present, and OnCloseWindow is raised even when go was never registered. Either
    /// way the auto-sleep controller is told of an action and the blockers are recomputed.
    /// </summary>
    public void RegisterOpenedValue(GameObject go, bool value)
    {
        if (value)
        {
            openedWindows.Add(go);
            if (OnOpenWindow != null)
            {
                OnOpenWindow();
            }
        }
        else {
            if (openedWindows.Contains(go))
            {
                openedWindows.Remove(go);
            }
            if(OnCloseWindow != null)
            {
                OnCloseWindow();
            }
            
        }

        VegetableAutoSleepController.instance.RegisterAction(false);

        OnChangeWindows();
    }

    public void OnChangeWindows()
    {
        // The alert blocker also counts pause and an active comic, while the plain popup blocker
        // depends only on open windows.
        PopupAlertUIRD.SetOutSideValue(openedWindows.Any() || isPauseActive || ComicsController.instance.IsComicsActive());
        PopupUIRD.SetOutSideValue(openedWindows.Any());
    }

    public bool IsAnyWindowsOpened()
    {
        // && binds tighter than ||, so this is true with any window open, or while the top panel
        // plays Hide at a speed above zero.
        return openedWindows.Any() || topPanel.GetCurrentAnimatorStateInfo(0).IsName("Hide") && topPanel.GetCurrentAnimatorStateInfo(0).speed > 0;
    }
    public GameObject GetAnyWindowOpen()
    {
        return openedWindows.FirstOrDefault();
    }

    /// <summary>
    /// A forced hide clears the pending callback and snaps to Hidden, and if the panel was already
    /// hidden it also stops the end-of-hide listener. It then returns at the topHided check, so the
    /// animated Hide runs only for a non-forced call on a shown panel.
    /// </summary>
    public void TopPanelHide(bool force = false)
    {
        if(force)
        {
            callback = null;
            topPanel.Play("Hidden");
            topPanel.Update(Time.deltaTime);
            if (topHided)
            {
                TopInterfacePanel.StopListen();
            }
            topHided = true;
        }

        if (topHided)
        {
            return;
        }
        topHided = true;

        if (!force)
        {
            
            topPanel.Play("Hide");
            // Listening for the end of Hide is what later leads to OnAnimationFinish running the
            // callback.
            TopInterfacePanel.StartListen();
        }
    }

    /// <summary>
    /// Returns before any change when already shown, so a forced show of a shown panel keeps the
    /// pending callback.
    /// </summary>
    public void TopPanelShow(bool force = false)
    {
        if (topHided == false)
        {
            return;
        }
        topHided = false;

        if (force)
        {
            callback = null;
            topPanel.Play("Shown");
            topPanel.Update(Time.deltaTime);
        }
        else
        {
            topPanel.Play("Show");
        }
    }

    public void DownPanelHide(bool force = false)
    {
        if (bottomHided)
        {
            return;
        }
        bottomHided = true;
        if (force)
        {
            bottomPanel.Stop();
            bottomPanel.Play("Hidden");
            bottomPanel.Update(Time.deltaTime);
        }
        else
        {
            bottomPanel.SetTrigger("Switch");
        }

    }
    public void DownPanelShow(bool force = false)
    {
        // A forced show skips the flag check, so it applies even when already shown, and it clears
        // the pending callback.
        if (force)
        {
            callback = null;
            bottomPanel.Play("Shown");
            bottomPanel.Update(Time.deltaTime);
            bottomHided = false;
            return;
        }

        if (bottomHided == false)
        {
            return;
        }
        bottomHided = false;

        if (force)
        {
            bottomPanel.Play("Shown");
            bottomPanel.Update(Time.deltaTime);
        }
        else
        {
            bottomPanel.SetTrigger("Switch");
        }
    }

    public InterfacePanel TopInterfacePanel;

    public Transform trashUITransform;

    bool isPauseActive;
    /// <summary>
    /// Stores the pause flag that OnChangeWindows adds to the alert blocker.
    /// </summary>
    public void OnPause(bool b)
    {
        isPauseActive = b;
        OnChangeWindows();
    }
}
