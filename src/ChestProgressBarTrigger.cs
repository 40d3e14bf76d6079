/*
 * Shows a chest's progress bar while the player stands in its trigger, the chest is closed, the
 * dog is idle and no one is sleeping. Entering subscribes to dog state and wake-up events, so the
 * bar hides when the dog moves and reappears at zero when the dog is idle again or wakes. Exiting
 * unsubscribes and hides the bar. A non-player collider accepted by CheckOnlyPlayer plays a cloud
 * animation instead. wasTriggered records an entry while the chest was closed; ChestProgressBar
 * also clears it.
 */
using UnityEngine;

public class ChestProgressBarTrigger : MonoBehaviour
{
    public GameObject DeathContoller;
    public SleepController sleepController;
    public DogBehaviour DogBehaviour;
    public ChestBehaviour ChestBehaviour;
    public bool wasTriggered = false;
    private Transform _transform;

    public ChestProgressBar progressBar;

    private void Awake()
    {
        // Awake replaces any inspector values with the singleton sleep controller and the dog's
        // static instance.
        sleepController = Singleton<SleepController>.Instance;
        DogBehaviour = DogBehaviour.instance;
        _transform = transform;
    }

    /// <summary>
    /// Lazily clones the chest controller's template bar under the same parent and with the same
    /// scale, 0.8 units above this chest. Any read creates it, even a read that only checks whether
    /// the bar is active.
    /// </summary>
    public ChestProgressBar _progressBar
    {
        get
        {
            if (progressBar != null) return progressBar;
            GameObject go = Instantiate(Singleton<ChestController>.Instance.chestsProgressBar.gameObject);
            progressBar = go.GetComponent<ChestProgressBar>();
            progressBar.transform.SetParent(Singleton<ChestController>.Instance.chestsProgressBar.transform.parent);
            progressBar.ChestBehaviour = ChestBehaviour;
            var pos = progressBar.ChestBehaviour.transform.position;
            pos.y += 0.8f;
            progressBar.transform.position = pos;
            progressBar.transform.localScale =
                Singleton<ChestController>.Instance.chestsProgressBar.transform.localScale;
            return progressBar;
        }
    }

    private void SleepControllerOnOnWakeUp()
    {
        // On waking, the bar restarts from zero only under the same conditions as entering, and
        // only if the chest is still closed.
        if (!wasTriggered) return;
        if (sleepController.IsSleeping) return;
        if (DogBehaviour.state != MovementState.Idle) return;
        if (!ChestBehaviour.IsClose()) return;
        _progressBar.SetProgressBarActive(true);
        _progressBar.SetProgressBarValue(0.0f);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (!ChestBehaviour.CheckPlayer(other))
        {
            if (ChestBehaviour.CheckOnlyPlayer(other) && ChestBehaviour.IsClose())
            {
                ChestBehaviour.CloudAnimation.gameObject.SetActive(true);
                ChestBehaviour.CloudAnimation.Play("CloudAnim");
                // The animation is advanced by this frame's delta right after Play.
                ChestBehaviour.CloudAnimation.Update(Time.deltaTime);
            }
            return;
        }

        // Subscriptions are made even when the chest is already open; OnTriggerExit2D removes them
        // on every exit.
        DogBehaviour.OnStateChange += DogBehaviourOnOnStateChange;
        sleepController.OnWakeUp += SleepControllerOnOnWakeUp;

        if (!ChestBehaviour.IsClose()) return;

        wasTriggered = true;
        if (sleepController.IsSleeping) return;
        if (DogBehaviour.state != MovementState.Idle) return;
        _progressBar.SetProgressBarActive(true);
        _progressBar.SetProgressBarValue(0.0f);
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (ChestBehaviour.CheckOnlyPlayer(other) && ChestBehaviour.CloudAnimation.gameObject.activeSelf)
        {
            ChestBehaviour.CloudAnimation.Play("CloudAnimReverse");
        }

        // The handlers go even when the opened bar has already cleared wasTriggered; an exit
        // without a prior triggered enter leaves the bar untouched.
        DogBehaviour.OnStateChange -= DogBehaviourOnOnStateChange;
        sleepController.OnWakeUp -= SleepControllerOnOnWakeUp;
        if (!wasTriggered) return;
        wasTriggered = false;

        _progressBar.SetProgressBarActive(false);
    }

    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        // Leaving idle hides the bar. Returning to idle while awake shows it again from zero, but
        // only after an entry made while the chest was closed.
        if (movementState != MovementState.Idle && _progressBar.gameObject.activeInHierarchy)
        {
            _progressBar.SetProgressBarActive(false);
        }

        if (movementState == MovementState.Idle && !_progressBar.gameObject.activeInHierarchy &&
            !sleepController.IsSleeping)
        {
            if (!wasTriggered) return;
            _progressBar.SetProgressBarActive(true);
            _progressBar.SetProgressBarValue(0.0f);
        }
    }
}
