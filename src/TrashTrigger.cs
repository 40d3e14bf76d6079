/*
 * Shows the progress bar at the trash spot while any collider stays inside its 2D trigger, the bag
 * holds items, and the dog is on the ground and awake. Entering with items sets wasTriggered and
 * subscribes to the dog's state changes, and leaving clears both and hides the bar. Later
 * landings, and wake-ups when DisableOnSleep is set, show the bar again from zero while still
 * inside. The static instance gives other code access to the TrashTrigger.
 */
using UnityEngine;

public class TrashTrigger : MonoBehaviour
{
    public static TrashTrigger instance;

    public Animator Animator;

    public string OnEnterTrigger;

    public string OnExitTrigger;

    public SleepController sleepController;

    public DogBehaviour DogBehaviour;

    public bool DisableOnSleep = true;

    public bool wasTriggered;
    public ProgressBarController progressBar;


    private void Awake()
    {
        // Each Awake overwrites instance, so with several TrashTriggers the last to wake is the
        // one held.
        instance = this;
        // Shifted +1 on x in Awake and back -1 in Start, so the zone ends at its scene position.
        transform.position = new Vector3(transform.position.x + 1f, transform.position.y, transform.position.z);

        if (DisableOnSleep)
        {
            // Without DisableOnSleep no wake-up handler is added.
            sleepController.OnWakeUp += SleepControllerOnOnWakeUp;
        }
    }

    private void SleepControllerOnOnWakeUp()
    {
        // On wake-up only the ground state is checked; the bag is not checked again.
        if (wasTriggered)
        {
            if (DogBehaviour.state != MovementState.ground)
                return;

            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0, -1);
        }
    }

    private void Start()
    {
        transform.position = new Vector3(transform.position.x - 1f, transform.position.y, transform.position.z);
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        // With an empty bag the entry is ignored and wasTriggered stays false, so later landings
        // or wake-ups show nothing.
        if (!BagController.Instance.HaveItems())
        {
            Debug.Log("Have no items");
            return;
        }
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
        if (movementState != MovementState.ground && progressBar.gameObject.activeInHierarchy)
        {
            progressBar.SetProgressBarActive(false);
        }
        // The bag is not checked again here; only the entry check decides.
        if (movementState == MovementState.ground
            && !progressBar.gameObject.activeInHierarchy
            && !sleepController.IsSleeping
            && wasTriggered)
        {
            progressBar.SetProgressBarActive(true);
            progressBar.SetProgressBarValue(0, -1);
        }
    }
}
