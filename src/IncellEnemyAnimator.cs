/*
 * Moves the in-cell enemy through its states when Spine animations finish. Waking plays the
 * crawling-head animation once on track 0 along with an awake sound. When an animation completes,
 * the base handler runs first. After that, crawling-head leads to Follow, a bite to GoOut, and
 * either dig animation to Sleep with digging disabled.
 */
using Spine;
using UnityEngine;

public class IncellEnemyAnimator : AbstractEnemyAnimator
{
    public override void PlayWakeUpAnim()
    {
        base.PlayWakeUpAnim();
        PlayAnimation(this.animation, 0, ANIM_CRAWLING_HEAD_PA, false, false);
        PlayAudioAwake();
    }

    protected override void StateOnComplete(TrackEntry trackEntry)
    {
        base.StateOnComplete(trackEntry);
        if (trackEntry.Animation.Name.Equals(ANIM_CRAWLING_HEAD_PA))
        {
            behaviour.SetStateForce(EnemyState.Follow);
        }
        if (trackEntry.Animation.Name.Equals(ANIM_BITE))
        {
            behaviour.SetStateForce(EnemyState.GoOut);
        }
        if (trackEntry.Animation.Name.Equals(ANIM_DIG_SIDE) || trackEntry.Animation.Name.Equals(ANIM_DIG_DOWN))
        {   behaviour.SetStateForce(EnemyState.Sleep);
            DisableDigAnim();
        }
    }

    public override void PlayAudioAwake()
    {
        Debug.LogError("awke");
        // A random awake clip is chosen, looping is turned off, and the source is enabled before
        // it plays.
        audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.FLYING_MONSTER_AWAKE);
        audioSource.loop = false;
        audioSource.enabled = true;
        audioSource.Play();
    }
}
