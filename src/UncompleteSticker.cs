/*
 * Spine sticker that toggles between the "In" (open) and "Out" (closed) animations when clicked.
 * Clicks are ignored until the skeleton state's End event clears animPlaying. StartChange swaps
 * this sticker for changeSticker: it does so at once if the sticker is closed, or after the
 * closing animation if it is open, through OnClose.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.UI;

public class UncompleteSticker : Singleton<UncompleteSticker> {
	[System.Serializable]
	public class ItemPanel{
		public Image item;
		public Text count;
		public GameObject checkbox;
		public GameObject countBg;
	}

	public List<ItemPanel> panels;

	public string[] slotToDisable;
	public SkeletonAnimation animation;

	private bool startChangerOnClose;

	public GameObject changeSticker;

	public UncompleteSticker(){
		Singleton<UncompleteSticker>.Instance = this;
	}

	public void Init(){
	}

	private bool isOpened;
	private bool animPlaying;

	void Start(){
		foreach (var s in slotToDisable) {
			animation.skeleton.SetAttachment (s, null);
		}
		// Starts in the "Out" pose, with one update applied at once, so the sticker begins closed.
		animation.AnimationName = "Out";
		animation.Update (Time.deltaTime);

		// This handler runs for every ending track entry; OnClose acts only when StartChange
		// requested a swap.
		animation.state.End += (state) => {
			animPlaying = false;
			OnClose();
		};
	}

	public void Click(){
		if(animPlaying)
			return;
		animPlaying = true;

		// Each click flips between the two states and plays the matching animation and sound.
		if (isOpened) {
			Close ();
		} else {
			Open ();
		}
	}

	private void Open(){
		isOpened = true;
		animation.AnimationName = "In";
		SoundsController.instance.PlaySoundSecondary (AudioTypes.STICKER_OPEN);
	}

	private void Close(){
		isOpened = false;
		animation.AnimationName = "Out";
		SoundsController.instance.PlaySoundSecondary (AudioTypes.STICKER_CLOSE);
	}

	public void StartChange(){
		if (!isOpened) {
			changeSticker.SetActive (true);
			gameObject.SetActive (false);
		}
		else {
			Close ();
			// The flag makes the End event after "Out" activate changeSticker and deactivate this
			// object.
			startChangerOnClose = true;
		}
	}

	public void OnClose(){
		if (!startChangerOnClose)
			return;
		startChangerOnClose = false;
		
		changeSticker.SetActive (true);
		gameObject.SetActive (false);
	}

	private void SetText(ItemPanel panel,int i){
		
	}

	private void SetSprite(Image image,System.Guid guid){
		// Finds the item by GUID through ItemsController and copies the sprite from its
		// ItemBehaviour's SpriteRenderer.
		image.sprite = Singleton<ItemsController>.Instance.SearchByGUID (guid).GetComponent<ItemBehaviour> ().SpriteRenderer.sprite;
	}
}
