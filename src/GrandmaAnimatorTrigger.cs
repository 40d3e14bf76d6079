/*
 * Drives the GrandmaCharacterController singleton from a 2D trigger: entering plays a jump when
 * AchievementsController reports completed achievements and speech otherwise, and leaving returns
 * it to idle. An entry made during sleep is remembered and replayed on wake-up.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;

public class GrandmaAnimatorTrigger : MonoBehaviour
{
    public bool DisableOnSleep = true;
    public SleepController sleepController;

    

    private bool wasTriggered;

    void Awake()
    {
        //Изменение на одной оси для того чтобы обновить состояние аниматора (да кривено!)
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 1);
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
        if(DisableOnSleep)
        {
            // DisableOnSleep controls only this wake-up replay; entries made while sleeping are
            // skipped either way.
            sleepController.OnWakeUp += SleepControllerOnOnWakeUp;
        }
    }

    void SleepControllerOnOnWakeUp ()
    {
        if(wasTriggered)
        {
            if(AchievementsController.instance.HaveCompletedAchievements())
            {
                Singleton<GrandmaCharacterController>.Instance.StartJump();
            }
            else
            {
                Singleton<GrandmaCharacterController>.Instance.StartSpeak();
            }
        }
    }
 
    public void OnTriggerEnter2D(Collider2D other)
    {
        // Set before the sleep check, so an entry made while sleeping can still be replayed when
        // sleepController wakes.
        wasTriggered = true;
        if(sleepController.IsSleeping)
            return;
        
        if(AchievementsController.instance.HaveCompletedAchievements())
        {
            Singleton<GrandmaCharacterController>.Instance.StartJump();
        }
        else
        {
            Singleton<GrandmaCharacterController>.Instance.StartSpeak();
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
         wasTriggered = false;
        Singleton<GrandmaCharacterController>.Instance.StartIdle();
    }
}
