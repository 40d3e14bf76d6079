using UnityEngine;

/// <summary>
/// Counts how long the player has done nothing: an action (a touch, the dog moving, a window, a
/// button, a sale, death) restarts the count. AutoEatController starts eating from it.
/// </summary>
public class VegetableAutoSleepController : Singleton<VegetableAutoSleepController>
{
    /// <summary>
    /// True in the frame an action was registered.
    /// </summary>
    public bool actionWasRegistered;

    /// <summary>
    /// Set when a meal ends; the dog then goes to sleep after AutoSleepController's timeout.
    /// </summary>
    public bool sleepAfterEat;

    private float lastActionTime;

    public VegetableAutoSleepController()
    {
        Instance = this;
    }

    void Update()
    {
        // A touch or a moving dog is an action too; AutoEatController checks those itself, so
        // they only restart the count.
        if (TouchBehaviour.downed || DogBehaviour.instance.state != MovementState.stay)
        {
            RegisterAction(true);
        }

        if (sleepAfterEat)
        {
            sleepAfterEat = false;
            AutoSleepController.Instance.SleepAfterEat();
        }
    }

    void LateUpdate()
    {
        actionWasRegistered = false;
    }

    /// <summary>
    /// silent only restarts the count, without marking the frame.
    /// </summary>
    public void RegisterAction(bool silent)
    {
        lastActionTime = Time.time;

        if (!silent)
        {
            actionWasRegistered = true;
        }
    }

    /// <summary>
    /// Game seconds since the last action.
    /// </summary>
    public float GetVegetableSeconds()
    {
        return Time.time - lastActionTime;
    }

    public int GetVegetableMilliseconds()
    {
        return (int)(GetVegetableSeconds() * 1000);
    }
}
