/*
 * Shows a progress bar while any collider stays inside this 2D trigger and the dog is on the
 * ground, with CanOpen as a condition that subclasses override. Entering sets wasTriggered and
 * subscribes to the dog's state changes, and exiting clears both and hides the bar. Landing while
 * still inside, or waking up when DisableOnSleep is set, shows the bar again from zero.
 */
using UnityEngine;

public class SimpleAnimatorTrigger : MonoBehaviour
{

    public Animator Animator;

    public string OnEnterTrigger;

    public string OnExitTrigger;

    public SleepController sleepController;

    public DogBehaviour DogBehaviour;

    public bool DisableOnSleep = true;

    private bool wasTriggered;
    public ProgressBarController progressBar;


    private void Awake()
    {
        // Shifted +1 on x in Awake and back -1 in Start, so the object ends at its scene position.
        this.transform.position = new Vector3(this.transform.position.x + 1f, this.transform.position.y, this.transform.position.z);

        if (DisableOnSleep)
        {
            // With DisableOnSleep off no wake-up handler is added, so a bar skipped because of
            // sleep returns only on the dog's next state change.
            sleepController.OnWakeUp += SleepControllerOnOnWakeUp;
        }
    }

    private void SleepControllerOnOnWakeUp()
    {
        if (wasTriggered)
        {
            // On wake-up CanOpen and the ground state are checked again, but IsSleeping is not.
            if (!CanOpen())
                return;

            if (DogBehaviour.state != MovementState.ground)
                return;
            
            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0, -1);
        }
    }

    private void Start()
    {
        this.transform.position = new Vector3(this.transform.position.x - 1f, this.transform.position.y, this.transform.position.z);
    }
	/// <summary>
	/// The base rule always allows opening; RollTrigger overrides it.
	/// </summary>
	protected virtual bool CanOpen()
	{
	    return true;
	}

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
	    // When CanOpen is false the entry is ignored: wasTriggered is not set and nothing is
	    // subscribed, though OnTriggerExit2D still hides the bar.
	    if (!CanOpen()) return;
        wasTriggered = true;
        DogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;

        if (sleepController.IsSleeping)
            return;
        
        if (DogBehaviour.state != MovementState.ground)
            return;

        progressBar.SetProgressBarActive(true);
        progressBar.SetProgressBarValue(0, -1);
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        wasTriggered = false;
        DogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;

        progressBar.SetProgressBarActive(false);
    }

    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        // Returns early while progressBar is unassigned.
        if(progressBar == null) return;
        if (movementState != MovementState.ground && progressBar.gameObject.activeInHierarchy)
        {
            progressBar.SetProgressBarActive(false);
        }
        // The bar is shown again only if the dog has landed, the bar is hidden, the dog is awake
        // and still inside; CanOpen is then checked once more.
        if (movementState == MovementState.ground 
            && !progressBar.gameObject.activeInHierarchy 
            && !sleepController.IsSleeping 
            && wasTriggered)
        {
	        if (!CanOpen()) return;
			
            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0, -1);
        }
    }
}
