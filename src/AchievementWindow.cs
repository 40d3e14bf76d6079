/*
 * Lists one panel per achievement stage in a scrollable window and keeps those panels in step with
 * achievement events. Init builds the panels once, from Awake, out of the controller's stage list.
 * Each panel is keyed by its stage's achievement data, so a later stage of the same achievement
 * reuses that panel. Showing goes through ContinueShow, which asks the light controller to run its
 * show effect and refreshes every panel. Hiding runs the light controller's hide effect and ends
 * in FinishHide, and the isClosing flag blocks repeated Hide calls until the object is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementWindow : AbstractWindow<AchievementWindow> 
{
	public Animation buttonAnimator;

	public ScrollRect ScrollRect;
	public AchievementWindowPanel panelPrefab;
	public Transform panelsParent;
	public OnGroundCharacterController character;
	/// <summary>
	/// Keyed by AchievementData rather than by stage object, so the event handlers still find the
	/// right panel after the controller replaces a claimed stage with the next one.
	/// </summary>
	private Dictionary<AchievementData, AchievementWindowPanel> panels = new Dictionary<AchievementData, AchievementWindowPanel>();
	private bool isClosing;

	public CanvasScaler scaler;
	public VerticalLayoutGroup group;
	public RectTransform screenRect;
	public Transform maskTransform;

	public AchievementWindow() {
		Singleton<AchievementWindow>.Instance = this;
	}
	
	protected override void Awake() {
		base.Awake();
		Init();
	}

	public void Init()
	{
	    foreach (AchievementStage stage in AchievementsController.instance.GetStages())
		{
			GameObject panel = GameObject.Instantiate(panelPrefab.gameObject);
			panel.SetActive(true);
			panel.transform.SetParent(panelsParent);
			AchievementWindowPanel panelController = panel.GetComponent<AchievementWindowPanel>();
			panelController.Init(stage, false, true);
			// Add throws on a duplicate key, so the stage list must hold at most one stage per
			// achievement.
			panels.Add(stage.achievementData, panelController);
			panel.transform.localScale = Vector3.one;
		}
	}

	public override void OnEnable() {
		base.OnEnable ();
		ScrollRect.verticalNormalizedPosition = 1;
	}

	protected override void OnForceClose ()
	{
		base.OnForceClose ();
	}

	public void FinishShow() {
		gameObject.SetActive(true);
		// While the window is shown the scaler matches width (0); FinishHide sets it back to
		// matching height (1).
		scaler.matchWidthOrHeight = 0;
	}
	public void Close()
	{
		Hide();
		buttonAnimator.Play("Out");
	}
	public void Open()
	{
		Show();
	}
	public override void OnDisable() {
		base.OnDisable ();
		isClosing = false;
	}
	public override void Hide() {
		// Returns early while a hide is already under way; OnDisable clears the flag for the next
		// hide.
		if(isClosing)
			return;

		isClosing = true;
		SoundsController.instance.PlaySoundUI(AudioTypes.CLICK);
		Singleton<LightController>.Instance.HideCollectionWindow(FinishHide);
	}
	public void FinishHide() {
		gameObject.SetActive(false);
		scaler.matchWidthOrHeight = 1;
		OnHide ();
	}

	protected override void ContinueShow()
	{
		Singleton<LightController>.Instance.ShowCollectionWindow (FinishShow);

		foreach (AchievementWindowPanel panel in panels.Values) {
			panel.Init(false, true);
		}
	}

	void CenterOnChild(RectTransform obj)
	{
		if (obj == null) {
			ScrollRect.verticalNormalizedPosition = 1;
			return;
		}
		float y = group.GetComponent<RectTransform>().sizeDelta.y;
		float posY = -obj.anchoredPosition.y ;
		float z = y - posY;
		// The expression reduces to y - posY - screen/2. Example: y=1000, posY=300, screen=400 gives
		// 500.
		Vector2 pos = new Vector2 (0, y / 2 + (y / 2 - z) - screenRect.sizeDelta.y + screenRect.sizeDelta.y / 2);
		// Clamps the offset to the scroll range, from 0 up to the content height minus the screen
		// height.
		if (pos.y < 0) {
			pos.y = 0;
		}
		if (pos.y > y - screenRect.sizeDelta.y) {
			pos.y = y - screenRect.sizeDelta.y;
		}
		group.GetComponent<RectTransform>().anchoredPosition = pos;
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnStartNewStage))]
	public void OnClickGetAwardItem(AchievementEvents.OnStartNewStage e)
	{
		panels [e.stage.achievementData].Init (e.stage, false, false);
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnCloseAwardWindow))]
	public void OnCloseAwardWindow(AchievementEvents.OnCloseAwardWindow e)
	{
		panels [e.achievement].Init (true, true);
	}
}
