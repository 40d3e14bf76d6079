/*
 * Drives a Spine heal-screen animation as a small state machine keyed on which clip just finished.
 * Show activates it with an intro or idle clip. Each completed idle leads to another idle or, one
 * time in five, an Action clip. Hide either deactivates at once, or plays Out with a cure sound
 * and smoke and deactivates when Out completes. The hiding flag stops the idle loop from
 * restarting once a hide has begun.
 */
using Spine.Unity;
using UnityEngine;

public class HealScreenController : MonoBehaviour
{
    public SkeletonAnimation anim;
    public GameObject smokeAnimator;
	
	private bool hiding = false;
	
	private void Start()
	{
		anim.state.Complete += StateOnComplete;
	}

	private void StateOnComplete(Spine.TrackEntry trackEntry)
	{
		string name = trackEntry.Animation.Name;
		// Intro and Action both hand over to a single non-looping Idol play, so the Complete
		// handler keeps being called to choose the next clip.
		if (!hiding && (name.Equals("Action") || name.Equals("in")))
		{
			anim.state.SetAnimation(0, "Idol", false);
		}
		else if (name.Equals("Out"))
		{
			gameObject.SetActive(false);
		}
		else
		{
			if (!hiding && name.Equals("Idol"))
			{
				// Random.Range with int bounds excludes 5, so the values 0 to 4 give Action a
				// 1-in-5 chance.
				anim.state.SetAnimation(0, Random.Range(0, 5) == 4 ? "Action" : "Idol", false);
			}
		}
	}
	
	public void Show(bool force)
	{
		hiding = false;
		if (gameObject.activeSelf)
		{
			return;
		}
		gameObject.SetActive(true);
		// The Spine state can still be null before the component has initialised, so the clip is
		// set through AnimationName instead.
		if (anim.state != null)
		{
			anim.state.SetAnimation(0, force ? "in" : "Idol", false);
			return;
		}
		anim.AnimationName = force ? "in" : "Idol";
	}

	public void Hide(bool force)
	{
		hiding = true;
		if (force)
		{
			gameObject.SetActive(false);
		}
		else
		{
			if (gameObject.activeSelf)
			{
				SoundsController.instance.PlaySound(AudioTypes.CURE, false);
				anim.AnimationName = null;
				anim.state.SetAnimation(0, "Out", false);
				smokeAnimator.gameObject.SetActive(true);
			}
		}
	}
}
