/*
 * Popup that shows a finished collection's reward and plays a Spine skeleton through "In", a
 * looping "Idol" and then "Out". InitAndShow picks either a wearable item or a gold or crystal
 * amount, starts "In" and hooks StateOnEnd. When "In" ends, StateOnEnd switches to the looping
 * "Idol". TakeAward works only during "Idol": it grants the reward, plays "Out" and saves the
 * shelf as Awarded. The end of "Out" reaches DisableWindow. After every Initialize, the skeleton
 * slots named in slotsToDisable lose their attachments.
 */
using SmartLocalization.Editor;
using SmartLocalization;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class CollectionAwardWindow : MonoBehaviour {

    public GameObject goldImage;
    public GameObject crystalImage;
    public Text award;
  
   
    public Text title;
    private Collection collection;
    public SkeletonAnimation animation;
    private CollectionsShelf shelf;


    public ParticleSystem[] particles;

    public Animator animator;

    public List<string> slotsToDisable;

    // Item reward 
    public GameObject ItemRewardGo;
    public Image ItemRewardImage;


    void Start() {
    }

    /// <summary>
    /// Both the End and the Complete events arrive here, and the animation name selects what
    /// happens next.
    /// </summary>
    private void StateOnEnd(TrackEntry trackEntry) {
        if (trackEntry.animation.name.Equals("Out")) {
            DisableWindow();
             
        }
        if (trackEntry.animation.name.Equals("In")) {
            animation.loop = true;
            animation.AnimationName = "Idol";
            animation.Initialize(true);
            // Initialize rebuilds the skeleton, which brings back attachments, so the listed slots
            // are emptied again.
            slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
            animation.state.End += StateOnEnd;
            slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
            animation.state.SetAnimation(trackEntry.TrackIndex, "Idol", true);
        }
    }
    void OnEnable() {
        // Each particle system's renderer is moved to the "Default" sorting layer whenever the
        // window is enabled.
        for (int i = 0; i < particles.Length; i++) {
            particles[i].GetComponent<Renderer>().sortingLayerName = "Default";
        }
        SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD);
    }

    private void StateOnEvent(TrackEntry trackEntry, Spine.Event @event) {

        animation.state.Event += StateOnEvent;
        DisableWindow();
    }

    public void InitAndShow(Collection collection, CollectionsShelf shelf) {
        gameObject.SetActive(true);
        this.collection = collection;
        this.shelf = shelf;

        // The reward is gold unless crystalReward is positive. For example, crystalReward 0 shows
        // moneyReward with the gold image.
        bool isMoney = collection.crystalReward <= 0;

        // A wearable is shown only while its state is NONE. Otherwise the currency amount is shown
        // instead.
        if (collection.wear != null && Singleton<WearController>.Instance.GetStateOfWear(this.collection.wear) == WearState.NONE) {
            award.gameObject.SetActive(false);
            goldImage.SetActive(false);
            crystalImage.SetActive(false);
            ItemRewardGo.SetActive(true);
            ItemRewardImage.sprite = collection.wear.icon;
            // Width over height of the reward sprite keeps the image undistorted.
            ItemRewardImage.GetComponent<AspectRatioFitter>().aspectRatio = ItemRewardImage.sprite.bounds.size.x / ItemRewardImage.sprite.bounds.size.y;
        } else {
            award.text = (isMoney ? collection.moneyReward : collection.crystalReward) + string.Empty;
            goldImage.SetActive(isMoney);
            crystalImage.SetActive(!isMoney);
            award.gameObject.SetActive(true);
            ItemRewardGo.SetActive(false);
        }
       


        animation.Initialize(true);
        slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
        // "In" is set directly on track 0 from time 0. The Update call poses its first frame at
        // once, before the window is drawn.
        animation.AnimationName = null;
        animation.state.SetAnimation(0, "In", false);
        animation.state.GetCurrent(0).TrackTime = 0;
        animation.Update(Time.deltaTime);
        animation.state.End += StateOnEnd;
        animation.state.Complete += StateOnEnd;
        SoundsController.instance.PlaySound(AudioTypes.GET_REWARD, false);
    }

    public void ForceQuit() {
        DisableWindow();
    }
    public void DisableWindow() {
        animation.loop = false;
        animation.AnimationName = "In";
        // Jumps the current track to the end of its animation before the object is deactivated.
        animation.state.GetCurrent(0).trackTime = animation.state.GetCurrent(0).Animation.Duration;
        gameObject.SetActive(false);
    }

    public void TakeAward() {
        // Rewards are taken only while the looping "Idol" is playing, so clicks during "In" or
        // "Out" do nothing.
        if ("Idol" != animation.AnimationName) {
            return;
        }
        collection.TakeReward();
        animation.Initialize(true);
        slotsToDisable.ForEach(s => animation.skeleton.FindSlot(s).attachment = null);
        animation.loop = false;
        animation.AnimationName = "Out";
        animation.state.End += StateOnEnd;
        animation.state.Complete += StateOnEnd;
        animator.Play("CloseTurnQuestWindow");
        animation.Update();

        // SetState saves by default, so the Awarded state is stored in CollectionController.
        shelf.SetState(ShelfStates.Awarded);
        SoundsController.instance.PlaySound(AudioTypes.COLLECTION_COMPLETED, false);
    }



}
