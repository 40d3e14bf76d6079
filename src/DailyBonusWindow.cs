/*
 * Shows the daily bonus reward window with Spine in and out animations. Showing it ensures a
 * reward exists, fills the icon and count from DailyBonusController, and plays the In animations.
 * Claiming calls the controller and plays Out, and the window deactivates itself when Out
 * finishes.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Core;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;
using Animation = UnityEngine.Animation;
using Debug = UnityEngine.Debug;

public class DailyBonusWindow : AbstractWindow<DailyBonusWindow>
{
    public SkeletonAnimation animation;
    public Animation okButtonAnimation;
    public string[] disableSlots;

    public Animator item1Animator;
    public Animator item2Animator;

    public Image item1;

    public Text item1Count;

    public PanelAnchorer anchorer;

    public Image bgImage;

    // Use this for initialization
    void Start ()
	{
	    // Deactivation waits for the Out track to end, so the closing animation is seen before the
	    // window hides.
	    animation.state.End += (delegate(TrackEntry trackEntry)
	    {
	        if (trackEntry.Animation.Name == "Out")
	        {
	            gameObject.SetActive(false);
	            OnHide();
	        }
	    });
	}

    public void Hide()
    {
        base.Hide();
        animation.state.SetAnimation(0, "Out", false);
        okButtonAnimation.Play("Out");
    }
    protected override void ContinueShow()
    {
        if (animation.state == null)
        {
            animation.Initialize(true);
        }

        foreach (var s in disableSlots)
        {
           var slot = animation.skeleton.FindSlot(s);
        }

        // This call must come before Init, because GetItem and GetItemCount read the pending
        // reward record.
        DailyBonusController.instance.CheckAndMaybeGenerateBonus();

        Init();
        gameObject.SetActive(true);
        animation.state.SetAnimation(0, "In", false);
        okButtonAnimation.Play("In");
        // Advancing the state and skeleton once makes the first rendered frame show the In pose.
        animation.state.Update(Time.deltaTime);
        animation.Update();

        Canvas.ForceUpdateCanvases();
        anchorer.Update();

        bgImage.rectTransform.sizeDelta = new Vector2(640, 1136);
    }

    private void Init()
    {
        var inst = DailyBonusController.instance.GetItem();

        item1.sprite = inst.GetIcon();
        // The aspect ratio is width over height; for example, a sprite 64 wide and 32 high gives
        // 2.
        item1.GetComponent<AspectRatioFitter>().aspectRatio = item1.sprite.bounds.size.x / item1.sprite.bounds.size.y;

        item1Count.text = DailyBonusController.instance.GetItemCount().ToString();
    }

    public void Disable()
    {
        Debug.Log("Disable");
        gameObject.SetActive(false);
        okButtonAnimation.gameObject.SetActive(false);
    }

    public void GetBonus()
    {
        DailyBonusController.instance.OnGetBonus();
        Hide();
    }
}
