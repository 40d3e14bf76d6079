/*
 * Tests UI components in scenes built by the engine host. Clips with events are played by
 * Animation or Animator until an event such as Disable switches objects off. Taps and drags go
 * through EventSystemHost, and each test makes its asserts after stepping time with EngineHost.Run
 * or Step. Shared helpers build an Animation from named clips and a chest slot with its count
 * label and item parent. Every test resets the host first, and the drag test also clears the
 * static draggableItem, so state from an earlier test can't leak in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AnimationUiTests
{
    static Animation AddAnimation(GameObject go, params AnimationClip[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        // Each clip is registered under its own name, so components can play it by the names used
        // here, such as In and Out.
        foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
        return animation;
    }

    [Fact]
    public void TappingTheOkButtonPlaysOutAndItsEventDisablesTheAlert()
    {
        EngineHost.Reset();
        AlertWindow alert = null;
        EngineHost.LoadScene(() =>
        {
            GameObject window = new GameObject("AlertWindow", typeof(RectTransform));
            alert = window.AddComponent<AlertWindow>();
            AnimationClip outClip = new AnimationClip("Out", 0.5f);
            // The event sits at the clip's very end, 0.5 s, so the window turns off only once Out
            // has played through.
            outClip.AddEvent(new AnimationEvent { functionName = "Disable", time = 0.5f });
            alert.animation = AddAnimation(window, new AnimationClip("In", 0.3f), outClip);
            alert.messageText = new GameObject("Message", typeof(RectTransform)).AddComponent<Text>();
            alert.messageText.transform.SetParent(window.transform, false);

            GameObject ok = new GameObject("OkButton", typeof(RectTransform));
            ok.transform.SetParent(window.transform, false);
            alert.buttonText = ok.AddComponent<Text>();
            alert.okButtonAnimation = AddAnimation(ok, new AnimationClip("In", 0.3f), new AnimationClip("Out", 0.3f));
            ok.AddComponent<Button>().onClick.AddListener(alert.Buy);
            // The window starts inactive; ShowAndInitAsText is what activates it.
            window.SetActive(false);
        });

        alert.ShowAndInitAsText("Not enough gold", "OK");
        // Half a second outlasts the 0.3 s In clip, so the window's animation has stopped.
        EngineHost.Run(0.5f, 0.1f);
        Assert.True(alert.gameObject.activeSelf);
        Assert.Equal("Not enough gold", alert.messageText.text);
        Assert.False(alert.animation.isPlaying);

        Assert.True(EventSystemHost.Tap("OkButton"));
        // At 0.4 s the 0.5 s Out clip is still playing, so its Disable event hasn't fired yet.
        EngineHost.Run(0.4f, 0.1f);
        Assert.True(alert.gameObject.activeSelf);
        Assert.True(alert.animation.isPlaying);
        // Now 0.6 s have passed, beyond the event at 0.5 s: the window is inactive, and a tap on
        // its button no longer succeeds.
        EngineHost.Run(0.2f, 0.1f);
        Assert.False(alert.gameObject.activeSelf);
        Assert.False(EventSystemHost.Tap("OkButton"));
    }

    [Fact]
    public void ATriggerPlaysHideAndItsEventReachesAnimSpeedDisabledOnThePlayingSide()
    {
        EngineHost.Reset();
        Animator animator = null;
        GameObject forward = null, backward = null;
        EngineHost.LoadScene(() =>
        {
            GameObject panel = new GameObject("Panel");
            animator = panel.AddComponent<Animator>();
            AnimationClip hide = new AnimationClip("Hide", 0.5f);
            hide.AddEvent(new AnimationEvent { functionName = "Disable", time = 0.5f });
            // Shown is added first, and the 1.5 s wait below shows that its clip doesn't end on
            // its own.
            animator.AddState("Shown", new AnimationClip("Shown", 1f, true));
            animator.AddState("Hide", hide);
            animator.AddState("Hidden", null);
            // Only Hide has a transition, so Hidden is reached as Hide ends.
            animator.AddTransition("Hide", "Hidden");

            forward = new GameObject("Forward");
            backward = new GameObject("Backward");
            AnimSpeedDisabled onForward = panel.AddComponent<AnimSpeedDisabled>();
            onForward.Animator = animator;
            onForward.go = forward;
            // Both components share the panel and its animator; only this one has posAnim set, the
            // side that acts while the clip plays forward.
            onForward.posAnim = true;
            AnimSpeedDisabled onBackward = panel.AddComponent<AnimSpeedDisabled>();
            onBackward.Animator = animator;
            onBackward.go = backward;
        });

        EngineHost.Run(1.5f, 0.1f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Shown"));
        animator.SetTrigger("Hide");
        // After 0.3 s of the 0.5 s Hide clip the event hasn't fired, so forward is still active.
        EngineHost.Run(0.3f, 0.1f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"));
        Assert.True(forward.activeSelf);

        EngineHost.Run(0.3f, 0.1f);
        // At 0.6 s the Disable event has fired. Forward is off, while backward, whose component
        // has posAnim unset, stays on. The transition has moved the animator on to Hidden.
        Assert.False(forward.activeSelf);
        Assert.True(backward.activeSelf);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
    }

    [Fact]
    public void ADragAcrossTheScrollRectSnapsHorizontalScrollSnapToTheNearestPage()
    {
        EngineHost.Reset();
        GameObject view = null;
        ScrollRect scroll = null;
        HorizontalScrollSnap snap = null;
        EngineHost.LoadScene(() =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            view = new GameObject("Pages view", typeof(RectTransform));
            view.transform.position = new Vector3(200, 200, 0);
            // The Image gives the drag's pointer a graphic to hit on the view.
            view.AddComponent<Image>();
            scroll = view.AddComponent<ScrollRect>();
            scroll.vertical = false;

            RectTransform pages = (RectTransform)new GameObject("Pages", typeof(RectTransform)).transform;
            pages.SetParent(view.transform, false);
            // Anchored and pivoted on the left edge at zero, the 300-wide content starts with its
            // left side on the view's, which is normalized position 0.
            pages.anchorMin = pages.anchorMax = pages.pivot = new Vector2(0, 0.5f);
            pages.sizeDelta = new Vector2(300, 100);
            pages.anchoredPosition = Vector2.zero;
            for (int i = 0; i < 3; i++) new GameObject("Page" + i, typeof(RectTransform)).transform.SetParent(pages, false);
            scroll.content = pages;

            snap = view.AddComponent<HorizontalScrollSnap>();
            snap.scrollRect = scroll;
            snap.scrollParent = pages;
            snap.speed = 2f;
        });
        int finished = -1;
        // Stays -1 until the snap reports the page it settled on.
        snap.onScrollFinish += page => finished = page;
        EngineHost.Step(0.02f);
        Assert.Equal(0f, scroll.horizontalNormalizedPosition);

        // A swipe of 140 pixels to the left, of which 105 move the pages once the drag has begun.
        EventSystemHost.Drag(view, new Vector2(200, 200), new Vector2(60, 200), 4, 0.02f);
        Assert.True(snap.isSnapping);
        // Right after release the position has passed 0.5, the middle page's place among three
        // pages spread over 0 to 1, and the snap is still moving.
        Assert.InRange(scroll.horizontalNormalizedPosition, 0.5f, 0.53f);

        EngineHost.Run(0.2f, 0.02f);
        Assert.False(snap.isSnapping);
        // Page 1 is the nearest page to the released position; it is reported once, and the
        // position rests at its 0.5.
        Assert.Equal(1, finished);
        Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 3);
    }

    /// <summary>
    /// Builds a slot at a world position, with an Image so pointers can hit it. Its count label
    /// sits inside a CountBox child, and an Item child holds the slot's icon.
    /// </summary>
    static T Slot<T>(string name, int number, Vector3 position) where T : AbstractChestDropSlot
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.position = position;
        go.AddComponent<Image>();
        T slot = go.AddComponent<T>();
        slot.slotNumber = number;
        GameObject countBox = new GameObject("CountBox", typeof(RectTransform));
        countBox.transform.SetParent(go.transform, false);
        slot.lbl_count = new GameObject("Count", typeof(RectTransform)).AddComponent<Text>();
        slot.lbl_count.transform.SetParent(countBox.transform, false);
        slot.parentForItem = new GameObject("Item", typeof(RectTransform)).transform;
        slot.parentForItem.SetParent(go.transform, false);
        return slot;
    }

    [Fact]
    public void DraggingABagItemOntoAChestSlotMovesItsIconThereAndSwapsTheSlots()
    {
        EngineHost.Reset();
        // draggableItem is static, so a value left by an earlier drag is cleared before this one.
        ChestWindowDraggableObject.draggableItem = null;
        ChestWindowBagSlot bagSlot = null;
        ChestWindowElement chestSlot = null;
        ChestWindowDraggableObject icon = null;
        ItemData bone = null;
        EngineHost.LoadScene(() =>
        {
            // A camera that maps screen pixels onto world units one to one.
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            // Half the screen height as orthographic size, with the camera centred on the screen,
            // puts world point (x, y) at screen pixel (x, y). The slots' positions therefore
            // double as the drag's points.
            camera.orthographicSize = Screen.height / 2f;
            camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
            new GameObject("Sounds").AddComponent<SoundsController>();
            GameObject boneItem = EngineHost.MarkPrefab(new GameObject("Bone"));
            GoldAsGoods item = boneItem.AddComponent<GoldAsGoods>();
            // The icon takes this scale when it lands in a chest slot, as the last asserts check.
            item.scaleInChest = new Vector3(0.8f, 0.8f, 1);
            bone = new ItemData(item, 1);
            // The inventory holds the bone in bag slot 0; the controller stays asleep.
            GameObject inventory = new GameObject("Inventory");
            inventory.SetActive(false);
            InventoryItemsController controller = inventory.AddComponent<InventoryItemsController>();
            controller.inventoryItems = new Dictionary<int, ItemData> { { 0, bone } };
            controller.chestItems = new Dictionary<int, ItemData>();

            bagSlot = Slot<ChestWindowBagSlot>("BagSlot0", 0, new Vector3(100, 300, 0));
            chestSlot = Slot<ChestWindowElement>("ChestSlot2", 2, new Vector3(500, 300, 0));
            GameObject iconGo = new GameObject("Icon", typeof(RectTransform));
            iconGo.transform.SetParent(bagSlot.parentForItem, false);
            iconGo.AddComponent<Image>();
            icon = iconGo.AddComponent<ChestWindowDraggableObject>();
            icon.canvasGroup = iconGo.AddComponent<CanvasGroup>();
            icon.parentForDrag = new GameObject("DragLayer", typeof(RectTransform)).transform;
            icon.slot = bagSlot;
            icon.item = bone;
            bagSlot.currentItem = icon;
        });

        EventSystemHost.Drag(icon.gameObject, new Vector2(100, 300), new Vector2(500, 300));

        Assert.Same(icon, chestSlot.currentItem);
        Assert.Null(bagSlot.currentItem);
        Assert.Same(chestSlot, icon.slot);
        // The icon is now parented under the chest slot's Item object, with the bone's chest
        // scale, and the static draggableItem is empty again.
        Assert.Same(chestSlot.parentForItem, icon.transform.parent);
        Assert.Equal(new Vector3(0.8f, 0.8f, 1), icon.transform.localScale);
        Assert.True(icon.canvasGroup.blocksRaycasts);
        Assert.Null(ChestWindowDraggableObject.draggableItem);
        // The drop also moves the item in the controller's dictionaries: bag key 0 is gone and
        // chest key 2 holds the same ItemData.
        Assert.False(InventoryItemsController.Instance.inventoryItems.ContainsKey(0));
        Assert.Same(bone, InventoryItemsController.Instance.chestItems[2]);
    }

    [Fact]
    public void ShowGroupSetsTheShowTriggerOfEachTriggerInTheGroupAlone()
    {
        EngineHost.Reset();
        List<Animator> animators = new List<Animator>();
        EngineHost.LoadScene(() =>
        {
            // Two triggers share one group number and the third has another, so ShowGroup must
            // pick triggers by group.
            foreach (int group in new[] { 4601, 4601, 4602 })
            {
                GameObject go = new GameObject("Trigger");
                Animator animator = go.AddComponent<Animator>();
                animator.AddState("Hidden", null);
                animator.AddState("Show", new AnimationClip("Show", 1f, true));
                ComplexTrigger trigger = go.AddComponent<ComplexTrigger>();
                trigger.Group = group;
                trigger.Animator = animator;
                // Only the first of these, Show, is expected to take effect in this test.
                trigger.ShowHideStrings = new[] { "Show", "Hide" };
                animators.Add(animator);
            }
        });

        ComplexTrigger.ShowGroup(4601);
        // One step lets the set triggers take effect; the third animator stays in Hidden, its
        // first state.
        EngineHost.Step(0.1f);

        Assert.True(animators[0].GetCurrentAnimatorStateInfo(0).IsName("Show"));
        Assert.True(animators[1].GetCurrentAnimatorStateInfo(0).IsName("Show"));
        Assert.True(animators[2].GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
    }

    [Fact]
    public void ThePanelsCallbackRunsAtOnceWhenNothingMovesAndOneItStoresRunsAtTheNextHidesEnd()
    {
        EngineHost.Reset();
        InterfaceController ui = null;
        EngineHost.LoadScene(() =>
        {
            // Only the panels take part: the controller's object stays asleep.
            GameObject go = new GameObject("UI");
            go.SetActive(false);
            // The object is inactive, so the static instance is assigned by hand.
            ui = InterfaceController.instance = go.AddComponent<InterfaceController>();
            GameObject top = new GameObject("TopPanel");
            ui.topPanel = top.AddComponent<Animator>();
            // Hidden is added first and the top panel starts there, which the first call below
            // relies on.
            ui.topPanel.AddState("Hidden", null);
            ui.topPanel.AddState("Shown", new AnimationClip("Shown", 1f, true));
            ui.topPanel.AddState("Show", new AnimationClip("Show", 0.3f));
            ui.topPanel.AddState("Hide", new AnimationClip("Hide", 0.3f));
            ui.topPanel.AddTransition("Show", "Shown");
            ui.topPanel.AddTransition("Hide", "Hidden");
            ui.TopInterfacePanel = top.AddComponent<InterfacePanel>();
            ui.TopInterfacePanel.animator = ui.topPanel;
            // The bottom panel has an Animator with no states.
            ui.bottomPanel = new GameObject("BottomPanel").AddComponent<Animator>();
        });
        List<string> ran = new List<string>();

        // The top panel starts hidden: a hide asked for moves nothing, so its callback runs now.
        ui.SetActiveBackGroundElements(false, () => ran.Add("hidden"));
        Assert.Equal(new[] { "hidden" }, ran);

        ui.SetActiveBackGroundElements(true, null);
        // Half a second covers the 0.3 s Show and its move into Shown.
        EngineHost.Run(0.5f, 0.02f);
        // The hide's callback asks for a show with a callback of its own, run as the next hide ends.
        ui.SetActiveBackGroundElements(false, () =>
        {
            ran.Add("hide");
            ui.SetActiveBackGroundElements(true, () => ran.Add("show"));
        });
        EngineHost.Run(0.6f, 0.02f);
        // The 0.3 s hide has ended and run its callback, but the callback of the show it asked for
        // is still waiting.
        Assert.Equal(new[] { "hidden", "hide" }, ran);
        EngineHost.Run(0.5f, 0.02f);
        // The stored show callback stays waiting through the half second above and runs only when
        // this hide ends.
        ui.TopPanelHide();
        EngineHost.Run(0.6f, 0.02f);
        Assert.Equal(new[] { "hidden", "hide", "show" }, ran);
    }

    [Fact]
    public void TheDogStartingToRunClosesTheStickerOfAStickerRunCloser()
    {
        EngineHost.Reset();
        ToggleAnimation sticker = null;
        DogBehaviour dog = null;
        EngineHost.LoadScene(() =>
        {
            new GameObject("Sounds").AddComponent<SoundsController>();
            // The dog stays asleep: only its state's event takes part.
            GameObject asleep = new GameObject("Dog");
            asleep.SetActive(false);
            dog = DogBehaviour.instance = asleep.AddComponent<DogBehaviour>();
            GameObject go = new GameObject("Sticker");
            sticker = go.AddComponent<ToggleAnimation>();
            sticker.toggleAnimation = AddAnimation(go, new AnimationClip("Open", 0.3f), new AnimationClip("Close", 0.3f));
            go.AddComponent<StickerRunCloser>().animation = sticker;
        });
        // Toggle(false) followed by half a second leaves the sticker counted as visible, as the
        // Dig check below confirms.
        sticker.Toggle(false);
        EngineHost.Run(0.5f, 0.1f);

        // Dig doesn't close the sticker; only the change to Run does. It must happen inside the
        // state setter, since no frame runs between the assignment and the assert.
        dog.state = MovementState.Dig;
        Assert.True(sticker.visible);
        dog.state = MovementState.Run;
        Assert.False(sticker.visible);
    }
}
