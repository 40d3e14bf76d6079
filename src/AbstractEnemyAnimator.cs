/*
 * Drives an enemy's Spine skeleton on two tracks, track 0 for the body (crawl, fly, dig, jump) and
 * track 1 for the head, and plays the matching sounds through one AudioSource. The paired
 * behaviour calls the Play, mood and sound methods as its state changes. The Start and Complete
 * callbacks chain one-shot clips into loops: a head transition settles into its loop, a finished
 * dig restores a head, a finished bite damages the player and sends the behaviour to GoOut, and
 * the inverse jump hides the skeleton. Two flags hold the mood: agressive keeps the last request,
 * and isAgressive picks the heads.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

public abstract class AbstractEnemyAnimator : MonoBehaviour
{
    /// <summary>
    /// Animation names in the skeleton data; SetAnimation looks clips up by name, so each must
    /// match an animation in the asset exactly.
    /// </summary>
    protected const string ANIM_BITE = "Bite(2-3-1)";
    protected const string ANIM_CRAWLING_BODY = "CrawlingBody";
    protected const string ANIM_CRAWLING_HEAD_AGRESSIVE = "CrawlingHead2";
    protected const string ANIM_CRAWLING_HEAD_PASSIVE = "CrawlingHead1";
    protected const string ANIM_CRAWLING_HEAD_PA = "Head(1-2)";
    protected const string ANIM_CRAWLING_HEAD_AP = "Head(2-1)";
    protected const string ANIM_DIG_SIDE = "Dig(Side)";
    protected const string ANIM_DIG_DOWN = "Dig(Down)";
    protected const string ANIM_FLY_BITE = "FlyBite(2-3-1)";
    protected const string ANIM_FLY_BODY = "FlyBody";
    protected const string ANIM_FLY_HEAD_A = "FlyHead2";
    protected const string ANIM_FLY_HEAD_P = "FlyHead1";
    protected const string ANIM_FLY_HEAD_AP = "FlyHead(2-1)";
    protected const string ANIM_FLY_HEAD_PA = "FlyHead(1-2)";
    protected const string ANIM_JUMP = "Jump(Slug)";
    protected const string ANIM_JUMP_INVERSE = "Jump(Slug)Inverse";

    /// <summary>
    /// The enemy whose state gates the head loops and which receives the bite result; it must be
    /// assigned before any Spine callback fires.
    /// </summary>
    public AbstractEnemyBehaviour behaviour;
    public SkeletonAnimation animation;
    public GameObject wings;
    public AudioSource audioSource;

    /// <summary>
    /// When set, every PlayAnimation call first puts the horn attachments back into their slots
    /// before switching clips.
    /// </summary>
    public bool fixEyes = false;

    /// <summary>
    /// Mood used to pick head loops; BecomeAgressive and BecomePassive change it only while the
    /// behaviour is not digging.
    /// </summary>
    protected bool isAgressive = false;
    /// <summary>
    /// Last requested mood, stored even during a dig so EnableHead can reapply it afterwards.
    /// </summary>
    bool agressive = false;
    /// <summary>
    /// Cached flip so SetFlip writes to the skeleton only when the value changes.
    /// </summary>
    bool flipped = false;

    /// <summary>
    /// Subscribes the Spine state events; subclasses overriding Start must call this base or no
    /// completion chaining happens.
    /// </summary>
    public virtual void Start()
    {
        animation.state.Start += StateOnStart;
        animation.state.End += StateOnEnd;
        animation.state.Complete += StateOnComplete;
    }

    void StateOnStart(TrackEntry trackEntry)
    {
        // Any clip start other than the downward dig resets Y scale to the absolute X scale,
        // undoing the vertical flip PlayDig may set; e.g. scale (-0.5, -0.5, 1) becomes (-0.5,
        // 0.5, 1).
        if (!trackEntry.Animation.Name.Equals(ANIM_DIG_DOWN))
            transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.x), transform.localScale.z);
    }

	public void DisableDigAnim()
	{
		// Empties the named slot so the leftover dig sprite is no longer drawn.
		animation.skeleton.SetAttachment("PNG/Dig_00011", null);
	}

    /// <summary>
    /// Runs for each finished one-shot and each loop cycle on any track, so every branch keys on
    /// track and clip name, and several branches can fire for the same entry; overrides should call
    /// this base.
    /// </summary>
    protected virtual void StateOnComplete(TrackEntry trackEntry)
    {
        // While following, a finished head clip on track 1 is restarted as its loop; e.g.
        // FlyHead(2-1) finishing starts FlyHead1 looping, and a loop's own cycle end just re-sets
        // the same loop.
        if (trackEntry.TrackIndex == 1 && behaviour.state == EnemyState.Follow)
        {
            if(trackEntry.Animation.name == ANIM_CRAWLING_HEAD_PASSIVE || trackEntry.Animation.name == ANIM_CRAWLING_HEAD_AP)
            {
                animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PASSIVE, true);
            }
            if(trackEntry.Animation.name == ANIM_FLY_HEAD_P || trackEntry.Animation.name == ANIM_FLY_HEAD_AP)
            {
                animation.state.SetAnimation(1, ANIM_FLY_HEAD_P, true);
            }
            if(trackEntry.Animation.name == ANIM_CRAWLING_HEAD_AGRESSIVE || trackEntry.Animation.name == ANIM_CRAWLING_HEAD_PA)
            {
                animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_AGRESSIVE, true);
            }
            if(trackEntry.Animation.name == ANIM_FLY_HEAD_PA || trackEntry.Animation.name == ANIM_FLY_HEAD_A)
            {
                animation.state.SetAnimation(1, ANIM_FLY_HEAD_A, true);
            }
        }

        if (trackEntry.TrackIndex == 0)
        {
            // A dig clears the head track, so once either dig finishes a looping head must be put
            // back, with the fly variant when the behaviour flies.
            if (trackEntry.Animation.Name.Equals(ANIM_DIG_DOWN) || trackEntry.Animation.Name.Equals(ANIM_DIG_SIDE))
            {
                // The head chosen after a dig follows isAgressive.
                if (!isAgressive)
                {
                    if(behaviour.isFlying())
                    {
                        animation.state.SetAnimation(1, ANIM_FLY_HEAD_P, true);
                    }
                    else
                    {
                        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PASSIVE, true);
                    }
                }
                else
                {
                    if (behaviour.isFlying())
                    {
                        animation.state.SetAnimation(1, ANIM_FLY_HEAD_A, true);
                    }
                    else
                    {
                        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_AGRESSIVE, true);
                    }
                }

            }
        }


        // The inverse jump is the clip PlaySleepAnim plays; when it ends, the whole skeleton
        // object is deactivated.
        if (trackEntry.Animation.Name.Equals(ANIM_JUMP_INVERSE))
        {
            animation.gameObject.SetActive(false);
        }

        // A finished bite, crawling or flying, applies damage once and forces GoOut, which through
        // SetStateForce also starts the move sound.
        if (trackEntry.Animation.Name.Equals(ANIM_BITE) || trackEntry.Animation.Name.Equals(ANIM_FLY_BITE))
        {
            behaviour.OnByteDog();
            behaviour.SetStateForce(EnemyState.GoOut);
        }

        // Outside Sleep, a finished transition hands over to its loop; in Follow the block above
        // has already set that loop, so it is set again from the start.
        if (behaviour.state != EnemyState.Sleep)
        {
            if (trackEntry.Animation.Name.Equals(ANIM_CRAWLING_HEAD_PA))
            {
                PlayAnimation(animation, 1, ANIM_CRAWLING_HEAD_AGRESSIVE, true, false);
            }
            if (trackEntry.Animation.Name.Equals(ANIM_CRAWLING_HEAD_AP))
            {
                PlayAnimation(animation, 1, ANIM_CRAWLING_HEAD_PASSIVE, true, false);
            }
            if(trackEntry.Animation.Name.Equals(ANIM_FLY_HEAD_AP))
            {
                PlayAnimation(animation, 1, ANIM_FLY_HEAD_P, true, false);
            }
            if(trackEntry.Animation.Name.Equals(ANIM_FLY_HEAD_PA))
            {
                PlayAnimation(animation, 1, ANIM_FLY_HEAD_A, true, false);
            }
        }
    }

    void StateOnEnd(TrackEntry trackEntry)
    {
    }

    public virtual void PlayWakeUpAnim()
    {}

    /// <summary>
    /// Mirrors the skeleton horizontally; the early return skips the write when nothing changes.
    /// </summary>
    public void SetFlip(bool flipx)
    {
        if (flipped == flipx) return;
        flipped = flipx;
        animation.Skeleton.flipX = flipx;
    }

    /// <summary>
    /// Plays the inverse jump once on the body track; passing false for wings also hides them if
    /// shown.
    /// </summary>
    public virtual void PlaySleepAnim()
    {
		PlayAnimation(animation, 0, ANIM_JUMP_INVERSE, false, false);
    }

    /// <summary>
    /// One-shot transition into the passive head, which the Complete handler turns into the passive
    /// loop; the flying flag also sets wing visibility.
    /// </summary>
    public void PlayPassiveHead(bool flying)
    {
        PlayAnimation(animation, 1, flying? ANIM_FLY_HEAD_AP : ANIM_CRAWLING_HEAD_AP, false, flying);
    }

    /// <summary>
    /// One-shot transition into the aggressive head, chained by the Complete handler into the
    /// aggressive loop.
    /// </summary>
    public void PlayAgressiveHead(bool flying)
    {
        PlayAnimation(animation, 1, flying? ANIM_FLY_HEAD_PA : ANIM_CRAWLING_HEAD_PA, false, flying);
    }

    /// <summary>
    /// Clears the component's loop flag, then bites with the fly variant while wings are active,
    /// keeping their state unchanged.
    /// </summary>
    public void PlayByteAnim()
    {
        animation.loop = false;
        PlayAnimation(animation, 1, wings != null && wings.activeInHierarchy ? ANIM_FLY_BITE : ANIM_BITE, false, wings != null && wings.activeInHierarchy);
    }

    /// <summary>
    /// Invoke finds the method by name after one second, so renaming OnDelayableWakeUP silently
    /// stops the wake-up.
    /// </summary>
    public void DelayableWakeup()
    {
        Invoke("OnDelayableWakeUP", 1);
    }

    void OnDelayableWakeUP()
    {
        PlayWakeUpAnim();
    }
    
    /// <summary>
    /// Optionally restores horns, sets the clip on the given track, then syncs wing visibility; the
    /// string parameter named animation hides the field, so the null test is on the clip name, and
    /// this.wings must be assigned.
    /// </summary>
    protected void PlayAnimation(SkeletonAnimation animator, int index, string animation, bool loop, bool wings)
    {
        if (fixEyes)
        {
            animator.skeleton.SetAttachment("PNG/HornL", "PNG/HornL");
            animator.skeleton.SetAttachment("PNG/HornR", "PNG/HornR");
        }
        animator.state.SetAnimation(index, animation, loop);
        
        // Only a change of wing state toggles the object and sound, so repeated calls with the
        // same flag leave the running sound alone.
        if(wings != this.wings.activeInHierarchy)
            SetActiveWings(wings, animation != null);
    }

    /// <summary>
    /// Wings are switched before PlayAudioMove so it picks the fly or crawl clip from the new wing
    /// state.
    /// </summary>
    void SetActiveWings(bool value, bool needSound)
    {
        wings.SetActive(value);
        
        if(needSound)
        {
            PlayAudioMove();
        }
    }

    /// <summary>
    /// Clears both tracks so no old or queued entry survives, then sets looping body and head for
    /// the mode.
    /// </summary>
    public void PlayIdle(bool flying)
    {
        animation.state.ClearTrack(0);
        animation.state.ClearTrack(1);
        
        PlayAnimation(animation,0, flying ? ANIM_FLY_BODY : ANIM_CRAWLING_BODY , true, flying);
        PlayAnimation(animation,1, GetHeadAnim(flying), true, flying);
    }

    string GetHeadAnim(bool flying)
    {
        // Flying picks the fly or crawl set, then isAgressive picks the loop; e.g. flying false
        // with isAgressive true gives CrawlingHead2.
        return flying ? isAgressive ? ANIM_FLY_HEAD_A : ANIM_FLY_HEAD_P : isAgressive ? ANIM_CRAWLING_HEAD_AGRESSIVE : ANIM_CRAWLING_HEAD_PASSIVE;
    }

    public void PlayIdleBody(bool flying)
    {
        PlayAnimation(animation, 0, flying ? ANIM_FLY_BODY : ANIM_CRAWLING_BODY, true, flying);
    }

    /// <summary>
    /// Holds both tracks on a fixed pose by setting a non-looping clip and moving its time to its
    /// duration, using the crawl body and passive head.
    /// </summary>
    public void StopAllAnimations()
    {
        animation.state.SetAnimation(0, ANIM_CRAWLING_BODY, false);
        animation.state.GetCurrent(0).TrackTime = animation.state.GetCurrent(0).Animation.Duration;
        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PASSIVE, false);
        animation.state.GetCurrent(1).TrackTime = animation.state.GetCurrent(1).Animation.Duration;        
    }

    /// <summary>
    /// Same hold for one track, always with the crawl body clip whatever the index.
    /// </summary>
    public void StopAnimation(int index)
    {
        animation.state.SetAnimation(index, ANIM_CRAWLING_BODY, false);
        animation.state.GetCurrent(index).TrackTime = animation.state.GetCurrent(index).Animation.Duration;
    }

    /// <summary>
    /// Flipy negates Y scale, e.g. X scale -0.5 gives Y -0.5; when the start event is handled,
    /// StateOnStart keeps that flip only for the downward dig. The head is removed for the dig.
    /// </summary>
    public void PlayDig(bool side, bool flipy = false)
    {
        animation.state.SetAnimation(0, side ? ANIM_DIG_SIDE : ANIM_DIG_DOWN, false);
        transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.x) * (flipy ? -1 : 1), transform.localScale.z);

        DisableHead();
    }

    /// <summary>
    /// Picks a random fly or crawl loop by wing state; the early return keeps a playing loop
    /// running, but a different random pick restarts playback.
    /// </summary>
    public void PlayAudioMove()
    {
        var clip = wings.activeInHierarchy ? SoundsController.instance.GetRandomSoundClip(AudioTypes.FLYING_MONSTER_FLY)
                                                   : SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_MOVE);
        if (audioSource.clip == clip && audioSource.isPlaying && audioSource.enabled)
            return;

        audioSource.clip = clip;
        audioSource.loop = true;
        audioSource.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// Each one-shot sound replaces whatever the shared source plays, including the move loop.
    /// </summary>
    public virtual void PlayAudioAwake()
    {
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_AWAKE);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// One-shot dig sound, replacing the current clip on the shared source.
    /// </summary>
    public void PlayAudioDIG()
    {
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_DIG);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// One-shot attack sound; SetStateForce plays it on entering Bite.
    /// </summary>
    public void PlayAudioATTACK()
    {
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.SLUG_ATTACK);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }

    /// <summary>
    /// Disabling the source also makes PlayAudioMove's early-return check fail, so its next call
    /// restarts playback.
    /// </summary>
    public void StopSound()
    {
        audioSource.Stop();
        audioSource.enabled = false;
    }

    /// <summary>
    /// The request is kept even during a dig. Tracing both checks, only a CrawlingHead1 or
    /// Head(2-1) head goes on to transition; flying heads, Head(1-2), CrawlingHead2 and an empty
    /// track return with only isAgressive updated.
    /// </summary>
    public void BecomeAgressive()
    {
        agressive = true;
        if (behaviour.state == EnemyState.Dig) return;

        isAgressive = true;
        var current = animation.state.GetCurrent(1);

        if (current == null) return;
        if (current.Animation.Name != ANIM_CRAWLING_HEAD_AGRESSIVE &&
            current.Animation.Name != ANIM_CRAWLING_HEAD_AP &&
            current.Animation.Name != ANIM_CRAWLING_HEAD_PASSIVE ||
            current.Animation.Name == ANIM_FLY_HEAD_A ||
            current.Animation.Name == ANIM_FLY_HEAD_AP ||
            current.Animation.Name == ANIM_FLY_HEAD_P)
            return;
        if (current.Animation.Name == ANIM_CRAWLING_HEAD_PA || current.Animation.Name == ANIM_CRAWLING_HEAD_AGRESSIVE)
            return;
        

        // Clears the track so the transition starts at once, then queues the aggressive loop after
        // it, using the new entry's track time as the delay.
        animation.state.ClearTrack(1);
        animation.state.SetAnimation(1, ANIM_CRAWLING_HEAD_PA, false);
        animation.state.AddAnimation(1, ANIM_CRAWLING_HEAD_AGRESSIVE, true, animation.state.GetCurrent(1).trackTime);
    }

    /// <summary>
    /// Mirror of BecomeAgressive: only a CrawlingHead2 or Head(1-2) head goes on to the transition
    /// back to passive.
    /// </summary>
    public void BecomePassive()
    {
        agressive = false;
        if (behaviour.state == EnemyState.Dig) return;

        isAgressive = false;
        var current = animation.state.GetCurrent(1);

        if (current == null) return;
        if (current.Animation.Name != ANIM_CRAWLING_HEAD_AGRESSIVE &&
            current.Animation.Name != ANIM_CRAWLING_HEAD_PA &&
            current.Animation.Name != ANIM_CRAWLING_HEAD_PASSIVE ||
            current.Animation.Name == ANIM_FLY_HEAD_A ||
            current.Animation.Name == ANIM_FLY_HEAD_PA ||
            current.Animation.Name == ANIM_FLY_HEAD_P)
            return;
        if (current.Animation.Name == ANIM_CRAWLING_HEAD_AP || current.Animation.Name == ANIM_CRAWLING_HEAD_PASSIVE)
            return;
        
        animation.state.ClearTrack(1);
        // isFlying is asked again, so a flying enemy still showing a crawl head gets the fly
        // transition and loop.
        animation.state.SetAnimation(1, behaviour.isFlying()? ANIM_FLY_HEAD_AP : ANIM_CRAWLING_HEAD_AP, false);
        animation.state.AddAnimation(1, behaviour.isFlying()? ANIM_FLY_HEAD_P : ANIM_CRAWLING_HEAD_PASSIVE, true, animation.state.GetCurrent(1).trackTime);
    }

    /// <summary>
    /// Clearing track 1 leaves the head slot's last attachment drawn, so it is emptied too.
    /// </summary>
    public void DisableHead()
    {
        animation.state.ClearTrack(1);
        animation.skeleton.FindSlot("PNG/Head1").attachment = null;
    }

    /// <summary>
    /// Reapplies the last requested mood through the same checks as a fresh request.
    /// </summary>
    public void EnableHead()
    {
        if (agressive)
        {
            BecomeAgressive();
        }
        else
        {
            BecomePassive();
        }
    }
}
