/*
 * Moves accessory attachments between a Spine skeleton's front slots and its Left/2 slots as a
 * looping animation turns the dog. Update reads the track time and derives a facing from it; when
 * that differs from the stored facing, SetRightFace copies each attachment name to the other slot
 * set and clears the slots it came from. The nose is not copied into a left slot. Its name is kept
 * in noseLeft and put back on NoseAtribute when the dog faces right again.
 */
using UnityEngine;
using Spine.Unity;

public class DogAnimationSlotAutoChanger : MonoBehaviour
{
    public SkeletonAnimation animation;

    private bool needCheck;
    private bool isRightPlace;

    private string noseLeft;

    private void OnEnable()
    {
        Update();
        // The starting facing comes from the skeleton's flip, so an unflipped skeleton counts as
        // facing right.
        isRightPlace = !animation.Skeleton.flipX;
    }
	
	private void Update ()
	{
        CheckNeedCkeck();
        if (needCheck)
        {
            // Uses the play time, folded into 3.6 s. Values from 1.3333 to 3 s count as facing
            // left.
            float time = animation.state.GetCurrent(0).TrackTime;
            // A track time of 5.0 s folds to 1.4 s, which falls inside 1.3333 to 3, so the dog
            // counts as facing left.
            time %= 3.6f;
            bool currentIsRight = !(time >= 1.3333f && time <= 3f);
            if (currentIsRight != isRightPlace)
            {
                SetRightFace(currentIsRight);
            }
        }
	}

    private void SetRightFace(bool right)
    {
        isRightPlace = right;
        if (isRightPlace)
        {
            // Each slot is copied only when it holds an attachment, so an empty accessory leaves
            // the target slot untouched.
            if (animation.skeleton.FindSlot("GlassesLeft").attachment != null)
                animation.skeleton.SetAttachment("Glasses", animation.skeleton.FindSlot("GlassesLeft").attachment.Name);
            if (animation.skeleton.FindSlot("HatTop2").attachment != null)
                animation.skeleton.SetAttachment("HatTop", animation.skeleton.FindSlot("HatTop2").attachment.Name);
            if (animation.skeleton.FindSlot("MustacheLeft").attachment != null)
                animation.skeleton.SetAttachment("Mustache", animation.skeleton.FindSlot("MustacheLeft").attachment.Name);
            if (noseLeft != null)
                animation.skeleton.SetAttachment("NoseAtribute", noseLeft);
            if (animation.skeleton.FindSlot("HatBack2").attachment != null)
                animation.skeleton.SetAttachment("HatBack", animation.skeleton.FindSlot("HatBack2").attachment.Name);

            // Clearing the source slots after copying leaves each accessory showing in only one
            // slot set.
            animation.skeleton.SetAttachment("GlassesLeft", null);
            animation.skeleton.SetAttachment("HatTop2", null);
            animation.skeleton.SetAttachment("MustacheLeft", null);
            animation.skeleton.SetAttachment("NoseAtributeLeft", null);
            animation.skeleton.SetAttachment("HatBack2", null);
        }
        else
        {
            if (animation.skeleton.FindSlot("Glasses").attachment != null)
                animation.skeleton.SetAttachment("GlassesLeft", animation.skeleton.FindSlot("Glasses").attachment.Name);
            if (animation.skeleton.FindSlot("HatTop").attachment != null)
                animation.skeleton.SetAttachment("HatTop2", animation.skeleton.FindSlot("HatTop").attachment.Name);
            if (animation.skeleton.FindSlot("Mustache").attachment != null)
                animation.skeleton.SetAttachment("MustacheLeft", animation.skeleton.FindSlot("Mustache").attachment.Name);
            if (animation.skeleton.FindSlot("NoseAtribute").attachment != null)
                noseLeft = animation.skeleton.FindSlot("NoseAtribute").attachment.Name;
            if (animation.skeleton.FindSlot("HatBack").attachment != null)
                animation.skeleton.SetAttachment("HatBack2", animation.skeleton.FindSlot("HatBack").attachment.Name);

            animation.skeleton.SetAttachment("Glasses", null);
            animation.skeleton.SetAttachment("HatTop", null);
            animation.skeleton.SetAttachment("Mustache", null);
            animation.skeleton.SetAttachment("NoseAtribute", null);
            animation.skeleton.SetAttachment("HatBack", null);
        }
    }

    private void CheckNeedCkeck()
    {
        // Checks run only once an animation with a non-zero duration plays on track 0, so there is
        // a timing to fold.
        if (animation != null && animation.state != null && animation.AnimationName != null &&
            animation.state.GetCurrent(0).Animation.Duration != 0)
            needCheck = true;
        else
            needCheck = false;
    }
}
