/*
 * Drives two Spine skeletons for a shell enemy. The shell plays the sleep and jump animations,
 * while the body stays hidden until an event from the shell's animation reveals it and starts its
 * jump. Finishing the body's jump puts the enemy into Follow; finishing the inverse jump returns
 * it to Sleep with the shell sleeping again.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class ShellEnemyAnimator : AbstractEnemyAnimator
{
	public ShellEnemyBehaviour enemy;
	public SkeletonAnimation shellAnimation;

	private const string SHELL_ANIM_JUMP = "Jump(Shell)";
	private const string SHELL_ANIM_JUMP_INVERSE = "Jump(Shell)Inverse";
	private const string SHELL_ANIM_SLEEP = "Sleep";

	public override void Start()
	{
		base.Start();
		shellAnimation.state.SetAnimation(0, SHELL_ANIM_SLEEP, true);
		shellAnimation.state.Event += OnShellEvent;
		shellAnimation.state.End += StateOnEnd;
		animation.gameObject.SetActive(false);
		// Unparented, so the shell no longer follows the enemy's transform.
		shellAnimation.transform.SetParent(null);
	}

	protected override void StateOnComplete(TrackEntry track)
	{
		base.StateOnComplete(track);

		if (track.Animation.Name.Equals(ANIM_JUMP))
		{
			enemy.SetStateForce(EnemyState.Follow);
		}
		if (track.Animation.Name.Equals(ANIM_JUMP_INVERSE))
		{
			enemy.SetStateForce(EnemyState.Sleep);
			shellAnimation.state.SetAnimation(0, SHELL_ANIM_SLEEP, true);
		}

		// Horn attachments are restored after each non-looping completion, and again on any track
		// end.
		if (track.loop)
		{
			return;
		}
		animation.skeleton.SetAttachment("PNG/HornL", "PNG/HornL");
		animation.skeleton.SetAttachment("PNG/HornR", "PNG/HornR");
	}

	void StateOnEnd(TrackEntry trackEntry)
	{
		animation.skeleton.SetAttachment("PNG/HornL", "PNG/HornL");
		animation.skeleton.SetAttachment("PNG/HornR", "PNG/HornR");
	}

	void OnShellEvent(TrackEntry trackEntry, Spine.Event e)
	{
		animation.gameObject.SetActive(true);
		animation.AnimationName = string.Empty;
		PlayAnimation(animation, 0, ANIM_JUMP, false, false);
		// Updated straight away, so the body skeleton, just shown, advances in the same frame.
		animation.Update();
	}

	public override void PlayWakeUpAnim()
	{
		shellAnimation.state.SetAnimation(0, SHELL_ANIM_JUMP, false);
		PlayAudioAwake();
	}

	public override void PlaySleepAnim()
	{
		base.PlaySleepAnim();
		shellAnimation.state.SetAnimation(0, SHELL_ANIM_JUMP_INVERSE, false);
	}

	public override void PlayAudioAwake()
	{
		audioSource.clip = SoundsController.instance.GetRandomSoundClip(AudioTypes.FLYING_MONSTER_AWAKE);
		audioSource.loop = false;
		audioSource.enabled = true;
		audioSource.Play();
	}
}
