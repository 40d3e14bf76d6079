/*
 * Shows the progress bar while a 2D collider stays in the trigger, but only when the portal has
 * carried parts or is complete, the dog is simply moving, and it is not asleep. Dog state changes
 * and waking from sleep show the bar again, and leaving hides it and unsubscribes.
 */
using UnityEngine;

public class PortalTrigger : MonoBehaviour
{

    public SleepController sleepController;
    public DogBehaviour DogBehaviour;
    private bool wasTriggered = false;
	public ProgressBarController progressBar;
	public bool DisableOnSleep = true;

	void Awake()
	{
        // Shifted +1 on x here and back in Start, so the final position is unchanged.
        transform.position = new Vector3(transform.position.x + 1f, transform.position.y, transform.position.z);
		if (DisableOnSleep) {
			sleepController.OnWakeUp += SleepControllerOnOnWakeUp;
		}
	}

	void SleepControllerOnOnWakeUp ()
	{
		if (wasTriggered) {
				
			if(DogBehaviour.state != MovementState.simplyMoved)
			{
			return;
			}

			progressBar.SetProgressBarActive(true);
			progressBar.SetProgressBarValue(0);

		}
	}

	void Start()
	{
		{
            transform.position = new Vector3(transform.position.x - 1f, transform.position.y, transform.position.z);
		}
		
	}

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
        if (!PortalController.instance.IsHavePartsInBag() && !PortalController.instance.AllPartsCollected())
        {
            return;
        }
        wasTriggered = true;
		// Subscribed on every qualifying entry, even when the method then returns because of sleep
		// or movement; exit removes the subscription.
		DogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;
		if (sleepController.IsSleeping) {
			return;
		}

		if (DogBehaviour.state != MovementState.simplyMoved) {
						return;
				}

		progressBar.SetProgressBarActive(true);
		progressBar.SetProgressBarValue(0);
	}

	void DogBehaviourOnOnStateChange (MovementState movementState)
	{
		if (movementState != MovementState.simplyMoved) {
						if(progressBar.gameObject.activeInHierarchy)
						{
							progressBar.SetProgressBarActive(false);
						}
		}

        // Shows the bar again when the dog returns to simply moving while still inside, awake and
        // not already showing it.
        if (movementState == MovementState.simplyMoved && !progressBar.gameObject.activeInHierarchy && !sleepController.IsSleeping && wasTriggered)
		{
			progressBar.SetProgressBarActive(true);
			progressBar.SetProgressBarValue(0);
		}
	}

	public virtual  void OnTriggerExit2D(Collider2D other)
	{
        wasTriggered = false;
		DogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;
		progressBar.SetProgressBarActive (false);
	}
}
