/*
 * Shows a paged tutorial popup that scrolls sideways and pauses the game while it is open. Show
 * queues the frame types, sets up the page-dot counter and fades the window in.
 * SpawnElementsCoroutine then takes one type per frame and builds a page for it, reusing a pooled
 * element or instantiating the prefab, and fills it with localized text and a sprite from
 * FrameTutorialController. The next button and the HorizontalScrollSnap share currentCounterIndex
 * to move between pages. Clicking past the last page calls Hide, which fades out and deactivates
 * the object; OnDisable then opens a follow-up window and returns the pages to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FrameTutorialWindow : AbstractWindow<FrameTutorialWindow>
{
	/// <summary>
	/// Set to NONE by the multi-frame Show and to the given type by the single-frame Show, so
	/// OnDisable opens the collections or chest window only after a single COLLECTIONS or CHEST
	/// frame.
	/// </summary>
	private FrameTutorialTypes lastType = FrameTutorialTypes.NONE;
	
	public GameObject counterPrefab;
	/// <summary>
	/// The i-th entries of offCounters and onCounters belong to the same counter instance: the
	/// counter's first child, and that child's first child. Awake adds the dots of counterPrefab
	/// itself as entry 0.
	/// </summary>
	public List<GameObject> offCounters = new List<GameObject>();
	public List<GameObject> onCounters = new List<GameObject>();

	/// <summary>
	/// When true, OnDisable tells FrameTutorialController that the first-game tutorial has been
	/// hidden.
	/// </summary>
	private bool isFirstGameTutorial;

	public CanvasGroup CanvasGroup;
	public GameObject prefab;
	public ScrollRect scrollRect;
    public Transform elementsParent;
    public Transform disabledElementsParent;
	public GameObject nextButton;
	public Animation animation;
	public HorizontalLayoutGroup layout;
	
	/// <summary>
	/// Pages currently shown; UnloadCurrentData moves them into disabledElements, and SpawnType
	/// takes pages from there before it instantiates new ones.
	/// </summary>
	private List<GameObject> elements = new List<GameObject>();
	private List<GameObject> disabledElements = new List<GameObject>();
	
	/// <summary>
	/// Show fills this queue and SpawnElementsCoroutine empties it; otherwise it is cleared only in
	/// UnloadCurrentData.
	/// </summary>
	private Queue<FrameTutorialTypes> framesList = new Queue<FrameTutorialTypes>();

	private Animator anim;
	/// <summary>
	/// scrollingByHand is true between OnStartDrag and OnEndDrag. scrolled records whether the
	/// content actually moved during that drag, so the swipe sound plays only for a real swipe.
	/// </summary>
	private bool scrollingByHand;
	private bool scrolled;
	/// <summary>
	/// -1 means the counter is hidden; otherwise it is the index of the current page.
	/// </summary>
	private int currentCounterIndex = -1;
	
	private IEnumerator ShowCoroutine(CanvasGroup CanvasGroup)
	{
		float t = 0f;
		// The game is paused here, so the fade below advances with unscaledDeltaTime and does not
		// stall.
		Time.timeScale = 0;

		CanvasGroup.interactable = false;
		CanvasGroup.blocksRaycasts = true;
        PausePanel.SpeedRaiseUp = false;
		
		// While a loading screen is up, t jumps to 1 so the window is fully opaque and the In clip
		// is at its end. The fade loop below is then skipped because alpha is already 1.
		if (LoadingScreen.IS_LOADING_NOW)
		{
			t = 1f;
			CanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
			animation["In"].time = animation["In"].length * t;
		}
		
		while (LoadingScreen.IS_LOADING_NOW)
		{
			yield return null;
		}
		
		// t grows by twice the unscaled delta, so the fade takes about half a second; at 60 fps
		// that is about 30 frames. The In clip's time is set from t on each step. Mathf.Lerp
		// clamps t, so alpha reaches exactly 1 and the loop ends.
		while (CanvasGroup.alpha < 1f)
		{
			CanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
			yield return null;
			t += Time.unscaledDeltaTime * 2f;
			animation["In"].time = animation["In"].length * t;
		}
		
		CanvasGroup.interactable = true;
	}
	
	/// <summary>
	/// Mirrors ShowCoroutine, driving the Out clip and lowering alpha to 0. The callback runs only
	/// after the window is fully transparent.
	/// </summary>
	private IEnumerator HideCoroutine(CanvasGroup CanvasGroup, Action callback)
	{
		CanvasGroup.interactable = false;
		CanvasGroup.blocksRaycasts = false;
		float t = 0f;
		
		while (CanvasGroup.alpha > 0f)
		{
			CanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
			yield return null;
			t += Time.unscaledDeltaTime * 2f;
			animation["Out"].time = animation["Out"].length * t;
		}
		
		CanvasGroup.interactable = true;
		callback();
	}

	/// <summary>
	/// Adds the types to any frames already queued rather than replacing them. EnableCounter runs
	/// before the coroutines start, so SetCounter(0) finds its dots. StartCoroutine runs the spawn
	/// coroutine up to its first yield right away, so the first page is built during this call.
	/// </summary>
	public void Show(FrameTutorialTypes[] types, bool isFirstGameTutorial = true)
	{
		lastType = FrameTutorialTypes.NONE;
		
		this.isFirstGameTutorial = isFirstGameTutorial;
		CanvasGroup.alpha = 0f;
		gameObject.SetActive(true);
		EnableCounter(types.Length);

		foreach (var type in types) 
		{
			framesList.Enqueue(type);
		}
		
		StartCoroutine(ShowCoroutine(CanvasGroup));
		StartCoroutine(SpawnElementsCoroutine());
		animation.Play("In");

		UIEvents.OnWindowShow.Call(gameObject);
	}
	
	#region Unity Overrides
	
	/// <summary>
	/// Sets the padding on each side to half the popup canvas width and the spacing to the full
	/// width, so one page fills the view at a time. For example, a width of 1080 gives padding of
	/// 540 on each side and spacing of 1080. The cast to int truncates fractional widths.
	/// </summary>
	private void Start()
	{
		var offset = (int) InterfaceController.instance.popupCanvas.GetComponent<RectTransform>().sizeDelta.x;
		layout.padding.left = offset / 2;
		layout.padding.right = offset / 2;
		layout.spacing = (float) (offset);
	}
	
	/// <summary>
	/// Single-frame variant: the page counter is hidden, and the first-game flag is cleared so
	/// OnDisable skips the controller notification.
	/// </summary>
	public void Show(FrameTutorialTypes type)
	{
		lastType = type;
		
		isFirstGameTutorial = false;
		CanvasGroup.alpha = 0f;
		gameObject.SetActive(true);
		DisableCounter();

		framesList.Enqueue(type);
		StartCoroutine(ShowCoroutine(CanvasGroup));
		StartCoroutine(SpawnElementsCoroutine());
		animation.Play("In");
		
		UIEvents.OnWindowShow.Call(gameObject);
	}
	
	/// <summary>
	/// Runs when Hide's callback deactivates the object. The follow-up actions depend on the flags
	/// set by the latest Show. UnloadCurrentData runs last, so the next Show starts with empty
	/// lists.
	/// </summary>
	public override void OnDisable()
	{
		SoundsController.instance.SetTutorialSnapShot(false);
		base.OnDisable();
		if (isFirstGameTutorial)
		{
			Singleton<FrameTutorialController>.Instance.OnHideFirstGameTutorial();
		}
		
		if (lastType == FrameTutorialTypes.COLLECTIONS)
		{
			Singleton<CollectionsWindow>.Instance.Open();
		}

		if (lastType == FrameTutorialTypes.CHEST)
		{
			Singleton<ChestController>.Instance.chestWindow.Show();
		}
		
		UnloadCurrentData();
	}
	
	#endregion
	
	IEnumerator SpawnElementsCoroutine()
	{
		// Resets to the first page. This overrides the -1 that DisableCounter sets, so a
		// single-frame window also starts at index 0.
		currentCounterIndex = 0;
		scrollRect.horizontalNormalizedPosition = 0f;

		// A page dot is lit only when more than one frame is queued; with a single frame the
		// counters stay hidden.
		if (framesList.Count > 1)
		{
			SetCounter(0);
		}
		
		while (framesList.Any())
		{
			SpawnType(framesList.Dequeue());
			yield return null;
		}
	}
	
	void SpawnType(FrameTutorialTypes type)
	{
		GameObject obj = null;
		// Pooled pages are reused before the prefab is instantiated.
		if (disabledElements.Any())
		{
			obj = disabledElements[0].gameObject;
			disabledElements.RemoveAt(0);
		}
		else
		{
			obj = Instantiate(prefab);
		}

		// SetParent keeps the world transform by default, which changes the local scale, so the
		// scale is reset to one after reparenting.
		obj.transform.SetParent(elementsParent);
	    obj.transform.localScale = Vector3.one;
	    obj.SetActive(true);

	    // The localization keys are built from the enum name, for example
	    // UI.FrameTutorial.Text.CHEST.
	    string text = LanguageManager.Instance.GetTextValue("UI.FrameTutorial.Text." + type);
	    string name = LanguageManager.Instance.GetTextValue("UI.FrameTutorial.Name." + type);

	    // The sprite is loaded for each show; UnloadCurrentData hands it back to the controller.
	    var sprite = Singleton<FrameTutorialController>.Instance.LoadTutorialFromResources(type);
	    
	    obj.GetComponent<FrameTutorialWindowElement>().Init(name, text, sprite);
	    elements.Add(obj);
	}

	/// <summary>
	/// Turns off every on-dot and lights only dot i. i must be within the range of onCounters.
	/// </summary>
	void SetCounter(int i)
	{
		currentCounterIndex = i;
		onCounters.ForEach(o => o.SetActive(false));
		onCounters[i].SetActive(true);
	}
	
	void ShowNextFrame()
	{
		// Snaps to currentCounterIndex, which OnNextFrameButtonClick has already incremented. The
		// snap's onScrollFinish then updates the lit dot.
		scrollRect.GetComponent<HorizontalScrollSnap>().StartSnap(currentCounterIndex);
	}

	public void OnNextFrameButtonClick()
	{
		// With three pages the index goes 0 to 1, then 1 to 2, and the third click makes it 3,
		// which equals childCount, so the window hides. With one page the first click gives 1 and
		// hides it.
		currentCounterIndex++;

		if (currentCounterIndex == elementsParent.childCount)
		{
			Hide();
		}
		else
		{
			ShowNextFrame();
		}
	}

	public override void Hide()
	{
		// The game is unpaused and the object deactivated only in the fade-out callback, and that
		// deactivation triggers OnDisable.
		animation.Play("Out");
		UIEvents.OnWindowHide.Call(gameObject);
		
		StartCoroutine(HideCoroutine(CanvasGroup, () =>
		{
			Time.timeScale = 1f;
            PausePanel.SpeedRaiseUp = true;
			gameObject.SetActive(false);
		}));
	}

	protected override void ContinueShow()
	{
	}

	/// <summary>
	/// Clears each page's sprite before handing the sprite to the controller. The page is then
	/// moved under disabledElementsParent, so elementsParent.childCount counts only the current
	/// pages; after that, unused assets are unloaded.
	/// </summary>
	void UnloadCurrentData()
	{
		foreach (var element in elements)
		{
			var el = element.GetComponent<FrameTutorialWindowElement>();

			var sprite = el.image.sprite;
			el.image.sprite = null;
			
			Singleton<FrameTutorialController>.Instance.UnloadData(sprite);
			el.gameObject.SetActive(false);
			el.transform.SetParent(disabledElementsParent);
			disabledElements.Add(el.gameObject);
		}
		elements.Clear();
		framesList.Clear();
		Resources.UnloadUnusedAssets();
	}

	protected override void OnForceClose()
	{
		
	}

	void OnApplicationPause(bool pause)
	{

	}

	/// <summary>
	/// A count of one or less hides the counter entirely. Otherwise enough copies are cloned next
	/// to counterPrefab, the first count counters are shown and any others hidden. For example,
	/// with 1 existing counter and a count of 4, three clones are made.
	/// </summary>
	void EnableCounter(int count)
	{
		if (count <= 1)
		{
			DisableCounter();
			return;
		}
		
		if (offCounters.Count < count)
		{
			var offsetCountersCount = count - offCounters.Count;
			for (int i = 0; i < offsetCountersCount; i++)
			{
				var counter = Instantiate(counterPrefab, counterPrefab.transform.parent);
				
				counter.SetActive(true);
				
				// Each clone is expected to have the same child layout as counterPrefab, with the
				// off-dot at child 0 and the on-dot beneath it.
				offCounters.Add(counter.transform.GetChild(0).gameObject);
				onCounters.Add(counter.transform.GetChild(0).GetChild(0).gameObject);
			}
		}

		for (int i = 0; i < count; i++)
		{
			offCounters[i].transform.parent.gameObject.SetActive(true);
		}

		for (int i = count; i < offCounters.Count; i++)
		{
			offCounters[i].transform.parent.gameObject.SetActive(false);
		}

		onCounters.ForEach(o => o.SetActive(false));
		currentCounterIndex = 0;
	}
	
	/// <summary>
	/// Hides every counter by hiding the parent of each off-dot, and resets the index to -1.
	/// </summary>
	void DisableCounter()
	{
		currentCounterIndex = -1;
		offCounters.ForEach(o => o.transform.parent.gameObject.SetActive(false));
		onCounters.ForEach(o => o.SetActive(false));
	}

	/// <summary>
	/// Registers this instance as the singleton and seeds the dot lists with counterPrefab's own
	/// dots, so the prefab instance serves as counter 0.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Singleton<FrameTutorialWindow>.Instance = this;
	  
		offCounters.Add(counterPrefab.transform.GetChild(0).gameObject);
		onCounters.Add(counterPrefab.transform.GetChild(0).GetChild(0).gameObject);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
		scrollRect.GetComponent<HorizontalScrollSnap>().onScrollFinish += OnOnScrollFinish;
		// Turns on the tutorial sound snapshot while the window is enabled; OnDisable turns it off
		// again.
		SoundsController.instance.SetTutorialSnapShot(true);
	}

	private void OnOnScrollFinish(int i)
	{
		SetCounter(i);
	}

	private void OnScrollValueChanged(Vector2 position)
	{
		// A drag counts as a real scroll only once the horizontal normalized position goes above
		// 0.01.
		if (position.x > 0.01f && scrollingByHand)
		{
			scrolled = true;
		}
	}

	public void OnStartDrag(UnityEngine.EventSystems.BaseEventData data)
	{
		scrolled = false;
		scrollingByHand = true;
	}
	
	public void OnEndDrag(UnityEngine.EventSystems.BaseEventData eventData)
	{
		if (scrolled)
		{
			SoundsController.instance.PlaySoundUI(AudioTypes.SWIPE, 0f);
		}
		scrolled = false;
		scrollingByHand = false;
	}
}
