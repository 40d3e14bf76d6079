/*
 * Plays a Spine animation on a timer and, when haveRareAnim is set, picks the rare animation with
 * a chance of 1 in probabilityMax. With min and max both zero, the next play is scheduled after
 * the current animation's duration; otherwise it comes after Random.Range(min, max) seconds.
 * Scheduling stops when the object becomes invisible and restarts at once when it becomes visible
 * again.
 */
using Spine.Unity;
using UnityEngine;

public class AnimatedGroundObject : MonoBehaviour
{
    public SkeletonAnimation animation;
    public string simpleAnim = "Idol_Calm";
    public string rareAnim = string.Empty;
    public bool haveRareAnim = false;
    public int min = 2;
    public int max = 10;
    public int probabilityMax = 4;

    public RandomAudioSourceDistance audioSource;

    private bool ended;

    public bool log = false;

	// Use this for initialization
	void Start () {
        
        if (min == max && min == 0)
        {
            RandomAnim();
        }
        else
        {
            // The integer Random.Range excludes max, so with 2 and 10 the delay is a whole number
            // from 2 to 9 seconds.
            Invoke("RandomAnim", Random.Range(min, max));
        }
	}

    void RandomAnim()
    {
        if (!haveRareAnim)
        {

            animation.AnimationName = null;
            animation.AnimationName = simpleAnim;
            animation.state.SetAnimation(0, animation.AnimationName, false);
            animation.state.Update(Time.deltaTime);
        }
        else
        {
            animation.AnimationName = null;
            // With probabilityMax 4, a roll of 0 among 0 to 3 picks rareAnim, a 1 in 4 chance.
            animation.AnimationName = Random.Range(0, probabilityMax) == 0 ? rareAnim : simpleAnim;
            animation.state.SetAnimation(0, animation.AnimationName, false);
            animation.state.Update(Time.deltaTime);
            // The distance-based sound goes only with the rare animation.
            if (animation.AnimationName == rareAnim && audioSource != null)
                audioSource.StartPlay();
        }

        if (min == max && min == 0)
        {
            Invoke("RandomAnim", animation.state.GetCurrent(0).Animation.Duration);
        }
        else 
        {
            Invoke("RandomAnim", Random.Range(min, max));
        }
    }

    private void OnBecameInvisible()
    {
        CancelInvoke();
    }

    private void OnBecameVisible()
    {
        CancelInvoke();
        RandomAnim();
    }
}
