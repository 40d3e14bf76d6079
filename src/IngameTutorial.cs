/*
 * Runs in-game tutorials one at a time, each described by an IngameTutorailEntry holding a
 * localization key and guide arrows. Progress lives in a per-type state dictionary. It is seeded
 * at Start from PlayerPrefs and written back only when a tutorial finishes. Only MOVE and BAG are
 * tracked; every other type reads as finished. StartTutorial shows the text and arrows and blocks
 * further starts while one is current. ResetTutorial rolls a tutorial back on death or sleep,
 * FinishTutorial saves completion, and CheckOtherTutorials picks the next one: MOVE first, then
 * BAG once the bag bar is full.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using ExEvent;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;


public class IngameTutorial : ExEvent.EventBehaviour
{
	/// <summary>
	/// Set in Start. While it is null, StartTutorial and ResetTutorial do nothing, FinishTutorial
	/// returns false and GetKey falls back to PlayerPrefs, but SetKey needs it set.
	/// </summary>
	public static IngameTutorial instance;

	private const string FOOD_KEY = "TutorialFirstFood";

	public TutorialText text;
	public LocalizedText _localizedText;

	public LocalizedText localizedText
	{
		get
		{
			// Created on first use by adding a LocalizedText to the text object; later reads reuse
			// that component.
			if(_localizedText == null)
			{
				_localizedText = text.text.gameObject.AddComponent<LocalizedText>();
			}

			return _localizedText;
		}
	}

	public IngameTutorailEntry[] tutorial;
	private IngameTutorailEntry _currentTutorial;
	private IngameTutorailEntry currentTutorial
	{
		get
		{
			return _currentTutorial;
		}
		set
		{
			_currentTutorial = value;
		}
	}

	/// <summary>
	/// A missing entry means NOT_STARTED. Only FINISHED is ever saved, so STARTED and stage values
	/// are lost on restart.
	/// </summary>
	private Dictionary<IngameTutorialTypes, IngameTutorialState> keys = new Dictionary<IngameTutorialTypes, IngameTutorialState>();

	public BeaconFlagBehaviour tutorialArrowForScreen;

	public ItemPanelController inventory;
	public InventoryTutorialArrow inventoryArrow;
	public Canvas inventoryCanvas;

	public AbstractItem tnt;
	private int tntIndex;

	public bool refreshInventory;

	public MultipleTrigger kennel;

	private void Start()
	{
		instance = this;

		var enumKeys = System.Enum.GetValues(typeof(IngameTutorialTypes));
		foreach (IngameTutorialTypes type in enumKeys)
		{
			// A PlayerPrefs entry named after the enum value, written by SetKey, marks that
			// tutorial as done.
			if(PlayerPrefs.HasKey(type.ToString()))
			{
				keys.Add(type, IngameTutorialState.FINISHED);
			}
		}
	}

	[ExEventHandler(typeof(UIEvents.OnWindowShow), false)]
	public virtual void OnFrameTutorialShow(UIEvents.OnWindowShow e)
	{
		if(e.window.GetComponent<FrameTutorialWindow>() == null)
		{
			return;
		}
		// Fully transparent text stays hidden behind the frame tutorial window without being
		// deactivated; OnFrameTutorialHide restores white.
		text.text.color = new Color(0, 0, 0, 0);
	}

	[ExEventHandler(typeof(UIEvents.OnWindowHide), false)]
	public virtual void OnFrameTutorialHide(UIEvents.OnWindowHide e)
	{
		if(e.window.GetComponent<FrameTutorialWindow>() == null)
		{
			return;
		}
		text.text.color = Color.white;
	}

	public void OnLoadFinish()
	{
		CheckOtherTutorials();
	}

	private void FinishTutorialDelayed()
	{
		// Clears the current tutorial, which FinishTutorial leaves set, and offers the next
		// pending one; the text is hidden either way.
		text.gameObject.SetActive(false);

		if (currentTutorial != null)
		{
			currentTutorial = null;
			CheckOtherTutorials();
		}
	}

	private IngameTutorialState GetKeyNonStatic (IngameTutorialTypes key)
	{
		if(key != IngameTutorialTypes.MOVE && key != IngameTutorialTypes.BAG) return IngameTutorialState.FINISHED;

		if (keys.ContainsKey(key))
		{
			return keys[key];
		}
		else
		{
			return IngameTutorialState.NOT_STARTED;
		}
	}

	public static IngameTutorialState GetKey(IngameTutorialTypes key)
	{
		if(key != IngameTutorialTypes.MOVE && key != IngameTutorialTypes.BAG) return IngameTutorialState.FINISHED;

		// Before Start has run, the saved flag is the only source, so anything unsaved reads as
		// NOT_STARTED.
		if (instance == null)
		{
			if (PlayerPrefs.HasKey(key.ToString()))
			{
				return IngameTutorialState.FINISHED;
			}
			else
			{
				return IngameTutorialState.NOT_STARTED;
			}
		}
		else
		{
			return instance.GetKeyNonStatic(key);
		}
	}

	public static void StartTutorial(IngameTutorialTypes key)
	{
		if(instance != null) instance.StartTutorialNS(key);
	}

	/// <summary>
	/// Hides the tutorial text on pause; nothing here shows it again on resume.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			text.gameObject.SetActive(false);
		}
	}

	private void StartTutorialNS(IngameTutorialTypes key)
	{
		// Only one tutorial can run at a time, and none starts if it is already finished or while
		// the dog is dead or asleep.
		if(currentTutorial != null) return;

		if(GetKey(key) == IngameTutorialState.FINISHED) return;

		if(DeathContoller.Instance != null && !DeathContoller.Instance.IsAlive) return;
		if(SleepController.Instance != null && SleepController.Instance.IsSleeping) return;

		keys[key] = IngameTutorialState.STARTED;

		// The first entry whose type matches the key is used.
		currentTutorial = tutorial.FirstOrDefault(entry => entry.type == key);

		if (!string.IsNullOrEmpty(currentTutorial.text))
		{
			text.gameObject.SetActive(true);
			localizedText.SetKey(currentTutorial.text);
			text.StartScale();

			// If the frame tutorial window is already open, its show event has fired earlier, so
			// the text is made transparent now.
			if (FrameTutorialWindow.Instance != null && FrameTutorialWindow.Instance.gameObject.activeInHierarchy)
			{
				text.text.color = new Color(0, 0, 0, 0);
			}
		}

		if(currentTutorial.isKennelTutorial)
		{
			// A kennel tutorial starts at its second arrow and SECOND_STAGE when the kennel is
			// already showing, otherwise at its first arrow.
			if(kennel.isShowed)
			{
				currentTutorial.secondArrow.SetActive(true);
				// Updating the child Animator by zero time applies its current pose right after
				// activation.
				currentTutorial.secondArrow.transform.GetChild(0).GetComponent<Animator>().Update(0);
				SetKey(currentTutorial.type, IngameTutorialState.SECOND_STAGE);
			}
			else
				{
				currentTutorial.arrow.SetActive(true);
				currentTutorial.arrow.transform.GetChild(0).GetComponent<Animator>().Update(0);
			}
		}
		else if (currentTutorial.arrow != null)
		{
			currentTutorial.arrow.SetActive(true);
			currentTutorial.arrow.transform.GetChild(0).GetComponent<Animator>().Update(0);
		}

		// The on-screen pointer targets the first arrow object, even when only the second arrow
		// was shown.
		if(currentTutorial.arrow != null)
		{
			tutorialArrowForScreen.gameObject.SetActive(true);
			tutorialArrowForScreen.Parent = currentTutorial.arrow.gameObject;
		}
	}

	public void OnDeath()
	{
		// Dying rolls back the running tutorial unless it is finished or in THIRD_STAGE.
		if(currentTutorial != null)
		{
			ResetTutorial(currentTutorial.type);
		}
	}

	public static void ResetTutorial(IngameTutorialTypes key)
	{
		if(instance != null) instance.ResetTutorialST(key);
	}

	private void ResetTutorialST(IngameTutorialTypes key)
	{
		// Only the current tutorial can be reset, and never once it is FINISHED or in THIRD_STAGE.
		if(currentTutorial == null || currentTutorial.type != key || GetKey(key) == IngameTutorialState.FINISHED) return;

		if(currentTutorial != null && GetKey(key) == IngameTutorialState.THIRD_STAGE) return;

		// NOT_STARTED lets the tutorial be started again later; this state is not saved.
		keys[key] = IngameTutorialState.NOT_STARTED;

		tutorialArrowForScreen.gameObject.SetActive(false);
		if(currentTutorial.arrow != null) currentTutorial.arrow.SetActive(false);
		if(currentTutorial.secondArrow != null) currentTutorial.secondArrow.SetActive(false);

		text.StartReverseScale();

		currentTutorial = null;
	}
	public static bool FinishTutorial(IngameTutorialTypes type)
	{
		if(instance == null) return false;

		return instance.FinishTutorialST(type);
	}
	private bool FinishTutorialST(IngameTutorialTypes key)
	{
		if(currentTutorial == null) return false;

		if(currentTutorial.type != key) return false;

		// Completion is saved to PlayerPrefs, but currentTutorial stays set, so StartTutorial
		// keeps refusing others until FinishTutorialDelayed clears it.
		SetKey(key, IngameTutorialState.FINISHED);

		tutorialArrowForScreen.gameObject.SetActive(false);
		if(currentTutorial.arrow != null) currentTutorial.arrow.SetActive(false);
		if(currentTutorial.secondArrow != null) currentTutorial.secondArrow.SetActive(false);
		inventoryArrow.gameObject.SetActive(false);

		text.StartReverseScale();

		return true;
	}

	public void CheckOtherTutorials()
	{
		if(currentTutorial != null) return;

		if (GetKey(IngameTutorialTypes.MOVE) == IngameTutorialState.NOT_STARTED)
		{
			StartTutorial(IngameTutorialTypes.MOVE);
		}

		// Checked again so that BAG is not started in the same call that started MOVE.
		if(currentTutorial != null) return;
		// BAG starts once the bag bar value reaches 1.
		if (BagController.Instance.BagBar.Value >= 1f)
		{
			StartTutorial(IngameTutorialTypes.BAG);
		}
	}

	public void OnAutoEat()
	{

	}

	public void OnStartAutoFood()
	{
		
	}

	public static void SetKey(IngameTutorialTypes key, IngameTutorialState value)
	{
		// Requires instance to be set. FINISHED is also written to PlayerPrefs as 1 and saved at
		// once, so GetKey reads it after a restart even without an instance.
		if(!instance.keys.ContainsKey(key))
		{
			instance.keys.Add(key, value);
		}

		instance.keys[key] = value;

		if(value == IngameTutorialState.FINISHED)
		{
			PlayerPrefs.SetInt(key.ToString(), 1);
			PlayerPrefs.Save();
		}
	}

	public void OnOpenInventory()
	{
		
	}

	public void OnCloseInventory()
	{
		
	}

	public void OnSellBag()
	{
		// Selling the bag completes the BAG tutorial only while it is running.
		if(GetKeyNonStatic(IngameTutorialTypes.BAG) == IngameTutorialState.STARTED)
		{
			FinishTutorial(IngameTutorialTypes.BAG);
		}
	}

	public void OnKennel()
	{

	}

	public void OffKennel()
	{

	}

	public void OnSleepByButton()
	{

	}

	public void OnLearnByButton()
	{

	}

	public void OnTntUse(TNTBehaviour tnt)
	{

	}

	public void OnTntExplode(TNTBehaviour tnt)
	{
		
	}

	public void OnSleep()
	{
		// Sleeping rolls back whatever tutorial is running so that it can be started again later.
		if(currentTutorial != null && GetKey(currentTutorial.type) != IngameTutorialState.FINISHED)
		{
			ResetTutorial(currentTutorial.type);
		}
	}

	public static void OnRun()
	{
		
	}
	public void OnRoll()
	{
		
	}

	public void FinishPortalTutorial()
	{
		
	}

	public void OnDogInTntZone()
	{
		// Shows a fixed message outside the tutorial state: it sets no key, leaves currentTutorial
		// unchanged and skips when the text is already visible.
		if (text.gameObject.activeInHierarchy) return;

		text.gameObject.SetActive(true);
		localizedText.SetKey("Tutorial.Message.16");
		text.StartScale();
	}

	public void OnAwardCollcetionGet()
	{
		
	}
}

/// <summary>
/// An inspector-configured tutorial step. text holds a localization key, and an empty value shows
/// no text. arrow and secondArrow are optional guides, and isKennelTutorial chooses between them by
/// whether the kennel is showing.
/// </summary>
[System.Serializable]
public class IngameTutorailEntry
{
	public IngameTutorialTypes type;
	public GameObject arrow;
	public GameObject secondArrow;
	public string text;

	public bool isKennelTutorial;
}
