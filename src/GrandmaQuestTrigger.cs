/*
 * Shows an achievement progress bar while any collider stays inside this 2D trigger, but only when
 * the dog is on the ground and not asleep. Entering sets wasTriggered and subscribes to the dog's
 * state changes, and leaving clears it, unsubscribes and hides the bar. Waking up or landing while
 * still inside shows the bar again, restarted at zero.
 */
using System;
using UnityEngine;

public class GrandmaQuestTrigger : Singleton<GrandmaQuestTrigger>
{
    public SleepController sleepController;
    public DogBehaviour DogBehaviour;
    private bool wasTriggered;

    public ProgressBarController progressBarAchievement;

    /// <summary>
    /// The constructor registers this object as the singleton instance, before Awake runs.
    /// </summary>
    public GrandmaQuestTrigger()
    {
        Singleton<GrandmaQuestTrigger>.Instance = this;
    }

    private void Awake()
    {
        sleepController.OnWakeUp += SleepControllerOnOnWakeUp;
    }

    private void SleepControllerOnOnWakeUp()
    {
        // Waking up while still inside shows the bar again from zero, unless the dog is off the
        // ground.
        if (wasTriggered)
        {
            if (sleepController.IsSleeping || DogBehaviour.state != MovementState.ground)
                return;

            progressBarAchievement.SetProgressBarActive(true);
            progressBarAchievement.SetProgressBarValue(0f, -1f);
        }
    }

    public void Action()
    {

    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // wasTriggered is set before the sleep and ground checks, so a later wake-up or landing
        // can still show the bar.
        DogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;
        wasTriggered = true;
        if (sleepController.IsSleeping || DogBehaviour.state != MovementState.ground)
        {
            return;
        }
        progressBarAchievement.SetProgressBarActive(true);
        progressBarAchievement.SetProgressBarValue(0f, -1f);
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        wasTriggered = false;
        DogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;
        progressBarAchievement.SetProgressBarActive(false);
    }	private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        // Leaving the ground hides a visible bar; landing again shows a hidden bar from zero, but
        // only while still inside and awake.
        if (movementState != MovementState.ground && progressBarAchievement.gameObject.activeInHierarchy)
        {
            progressBarAchievement.SetProgressBarActive(false);
        }
        if (movementState == MovementState.ground && !progressBarAchievement.gameObject.activeInHierarchy && !sleepController.IsSleeping)
        {
            if (!wasTriggered)
                return;

            progressBarAchievement.SetProgressBarActive(true);
            progressBarAchievement.SetProgressBarValue(0f, -1f);
        }
    }
}
