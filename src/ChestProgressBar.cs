/*
 * Progress bar that follows its chest 0.8 units above it and, once finished, opens the chest and
 * resets that chest's trigger.
 */
using UnityEngine;

public class ChestProgressBar : ProgressBarController
{
    public ChestBehaviour ChestBehaviour;

    protected override void InvokeMethod()
    {
        ChestBehaviour.StartOpen();
        ChestBehaviour.progressBarTrigger.enabled = false;
        ChestBehaviour.progressBarTrigger.wasTriggered = false;
    }

    private void Update()
    {
        Vector3 pos = ChestBehaviour.transform.position;
        pos.y += 0.8f;
        transform.position = pos;
    }
}
