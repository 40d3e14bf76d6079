/*
 * Drives the grandma character's Spine animation by name for talking, idling and the
 * quest-complete jump. Each Start method first stops all coroutines, so only one animation loop
 * runs at a time. The idle loop plays Idol2 for 2 s with a 1 in 5 chance before each 1.33 s wait.
 * The speak loop waits 1.33 s, shows Idol2 for 2 s or Idol for 1.33 s, then returns to QuestTalk.
 * When a new achievement stage starts, it calls the animator trigger's OnTriggerEnter2D with null.
 */
using UnityEngine;
using Spine.Unity;
using System;
using System.Collections;
using Random = UnityEngine.Random;


public class GrandmaCharacterController : Singleton<GrandmaCharacterController>
{
	private const string TALK = "QuestTalk";
	private const string JUMP = "QuestComplete";
	private const string GO = "Go";
	
	private const string IDLE = "Idol";
	private const string IDLE2 = "Idol2";

	public SkeletonAnimation Skeleton;
	public Animation animator;
	public BoxCollider2D trigger;

	public GrandmaQuestTrigger GrandmaQuestTrigger;
	public GrandmaAnimatorTrigger CharacterAnimator;

	protected override void Awake ()
	{
		base.Awake ();
		Singleton<GrandmaCharacterController>.Instance = this;
	}

	public void StartSpeak()
	{
	    // Unity's overloaded == treats a destroyed object as null, so a call that arrives after
	    // destruction does nothing.
	    if (this == null)
	        return;
        StopAllCoroutines();
		Skeleton.AnimationName = TALK;
		StartCoroutine (SpeakCoroutine());
	}

    public void StartIdle()
    {
        StopAllCoroutines();
        Skeleton.AnimationName = IDLE;
        StartCoroutine(IdleCoroutine());
    }

	public void StartJump()
	{
		StopAllCoroutines ();
		Skeleton.AnimationName = JUMP;

	}
	
	IEnumerator IdleCoroutine() 
	{
		while (true) {
			// Range(0, 5) yields 0 to 4, so 0 comes up one time in five.
			int r = UnityEngine.Random.Range (0, 5);
			if (r == 0) {
				yield return StartCoroutine(Idle2Coroutine());
			}
			yield return new WaitForSeconds(1.33f);
		}
	}

	IEnumerator Idle2Coroutine() 
	{
		Skeleton.AnimationName = IDLE2; 
		yield return new WaitForSeconds(2f);
		Skeleton.AnimationName = IDLE; 

	}

	IEnumerator SpeakCoroutine() 
	{
        while (true)
        {
            yield return new WaitForSeconds(1.33f);
		    int r = UnityEngine.Random.Range(0,5);
		    if (r == 0)
		    {
		        Skeleton.AnimationName = IDLE2; 
				yield return new WaitForSeconds(2f);
		    }
		    else
		    {
                Skeleton.AnimationName = IDLE; 
				yield return new WaitForSeconds(1.33f);
		    }
		    Skeleton.AnimationName = TALK; 
		}
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnStartNewStage))]
	public void OnStartNewStage(AchievementEvents.OnStartNewStage e)
	{
		CharacterAnimator.OnTriggerEnter2D (null);
	}
}
