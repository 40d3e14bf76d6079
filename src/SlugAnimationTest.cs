/*
 * Test harness for a Spine skeleton. Ticking an inspector flag plays the named looping animation
 * once, with the head on track 1 and the body on track 0. Any Spine event from this skeleton shows
 * the second skeleton.
 */
using System;
using Spine;
using UnityEngine;
using Event=Spine.Event;

[Serializable]
 public class SlugAnimationTest:MonoBehaviour
 {
     private Spine.Unity.SkeletonAnimation anim;
     public Spine.Unity.SkeletonAnimation secondAnim;
     public bool UpdateBodyAnim;
     public bool UpdateHeadAnim;
     public string headAnim = string.Empty;
     public string bodyAnim = string.Empty;

     void Start()
     {
         anim = GetComponent<Spine.Unity.SkeletonAnimation>();
         // The handler is attached in Start, so events before Start are not seen.
         anim.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(StateOnEvent);
     }

     void StateOnEvent(TrackEntry trackEntry, Event @event)
     {
         secondAnim.gameObject.SetActive(true);
     }


     void Update()
     {
         if (UpdateHeadAnim)
         {
             // The flag is cleared first so the animation restarts only once per tick rather than
             // every frame.
             UpdateHeadAnim = false;
             anim.state.SetAnimation(1, headAnim, true);
         }

         if (UpdateBodyAnim)
         {
             UpdateBodyAnim = false;
             anim.state.SetAnimation(0, bodyAnim, true);
         }
     }
 }
