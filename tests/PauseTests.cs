/*
 * Drives the pause flow end to end: ShowPause stops time and stops raycast blocking on the alert
 * layer. A drag across the pause area, sent through the event system, must then hide the pause,
 * give the alert layer its raycasts back and start raising the time scale, which reaches 1 after
 * half a second of frames. Static flags on PausePanel, PauseButtonController and TouchBehaviour
 * are reset first because they outlive a test.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PauseTests
{
    /// <summary>
    /// Puts a CanvasGroup and a RaycastDisabler on one object and returns the group for the
    /// blocksRaycasts checks.
    /// </summary>
    static CanvasGroup Blocker(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        go.AddComponent<RaycastDisabler>();
        return group;
    }

    [Fact]
    public void ADragOnThePauseScreenClosesItGivesTheUiBackAndRaisesTimeToNormal()
    {
        EngineHost.Reset();
        PausePanel.SpeedRaiseUp = true;
        PauseButtonController.change = false;
        TouchBehaviour.downed = false;
        PausePanel pause = null;
        GameObject pauseArea = null;
        CanvasGroup alertUi = null, popupUi = null;
        EngineHost.LoadScene(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("TouchArea", typeof(RectTransform)).AddComponent<TouchBehaviour>();
            // Only InterfaceController's pause bookkeeping takes part: its object stays asleep.
            GameObject ui = new GameObject("UI");
            ui.SetActive(false);
            // The statics are set by hand because an inactive object does not run Awake.
            InterfaceController.instance = ui.AddComponent<InterfaceController>();
            ComicsController.instance = ui.AddComponent<ComicsController>();
            alertUi = Blocker("PopupAlertUI");
            popupUi = Blocker("PopupUI");
            InterfaceController.instance.PopupAlertUIRD = alertUi.GetComponent<RaycastDisabler>();
            InterfaceController.instance.PopupUIRD = popupUi.GetComponent<RaycastDisabler>();

            pause = new GameObject("PausePanel").AddComponent<PausePanel>();
            pause.pauseGO = new GameObject("Pause", typeof(RectTransform));
            pause.pauseGO.transform.SetParent(pause.transform, false);
            pauseArea = new GameObject("PauseArea", typeof(RectTransform));
            pauseArea.transform.SetParent(pause.transform, false);
            pauseArea.AddComponent<PauseTouchHandler>();
            pause.touchGO = pauseArea;
            pause.pauseGO.SetActive(false);
        });

        pause.ShowPause(false);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(alertUi.blocksRaycasts);
        // Only the alert layer is released; the popup layer keeps blocking.
        Assert.True(popupUi.blocksRaycasts);

        EventSystemHost.Drag(pauseArea, new Vector2(200, 300), new Vector2(320, 300));
        Assert.False(pause.pauseGO.activeSelf);
        Assert.True(alertUi.blocksRaycasts);
        // Right after the drag, time runs between stopped and normal and has not yet reached 1.
        Assert.InRange(Time.timeScale, 0.01f, 0.99f);

        EngineHost.Run(0.5f, 0.1f);
        Assert.Equal(1f, Time.timeScale);
    }
}
