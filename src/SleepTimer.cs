using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The countdown shown while the dog sleeps: the time until energy is full. It also starts the
/// needs' tick, EnergyController.frequency times a second: energy drains or regains by the dog's
/// state and food drains by FoodController.GetValueForFoodLost.
/// </summary>
public class SleepTimer : MonoBehaviour
{
    public Text text;

    /// <summary>
    /// The scene holds the timer active so that this runs; the tick runs on EnergyController, which
    /// stays active (and stops it in OnDisable), and the timer hides until the dog sleeps.
    /// </summary>
    void Awake()
    {
        EnergyController.Instance.StartCoroutine(NeedsTimer());
        gameObject.SetActive(false);
    }

    void Update()
    {
        // 3725 seconds show as 1:02:05.
        int seconds = Mathf.Max(0, (int)EnergyController.Instance.GetSecondsForTimer());
        text.text = string.Format("{0}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    IEnumerator NeedsTimer()
    {
        EnergyController energy = EnergyController.Instance;
        FoodController food = FoodController.Instance;

        while (true)
        {
            yield return new WaitForSeconds(1f / energy.frequency);

            if (!DeathContoller.Instance.IsAlive)
            {
                continue;
            }

            if (energy.AddEnergyInNextTimerIteration != 0)
            {
                energy.AddEnergy(energy.AddEnergyInNextTimerIteration, false);
                energy.AddEnergyInNextTimerIteration = 0;
            }

            energy.AddEnergy(GetEnergyForTick(energy), false);

            // GetValueForFoodLost gives the loss of each state as a positive amount.
            float foodLost = Mathf.Abs(food.GetValueForFoodLost());
            if (foodLost > 0)
            {
                food.AddFood(-foodLost, false);
            }
        }
    }

    /// <summary>
    /// The change per tick that EnergyController.GetSecondsForTimer counts with: sleeping regains
    /// RES_IN_SEC a second, digging costs lostEnergyDigPerSecond, anything else
    /// lostEnergyPerSecond, 60% of it while energy, food or health is low.
    /// </summary>
    private float GetEnergyForTick(EnergyController energy)
    {
        if (energy.sleepController.IsSleeping)
        {
            return EnergyController.RES_IN_SEC / energy.frequency;
        }

        if (energy.dogBehaviour.state == MovementState.Dig)
        {
            return -energy.lostEnergyDigPerSecond / energy.frequency;
        }

        float lost = energy.lostEnergyPerSecond / energy.frequency;
        if (energy.IsUnderBoundaryValue(true) || FoodController.Instance.IsUnderBoundaryValue(true) || HealthController.Instance.IsUnderBoundaryValue())
        {
            return -lost * 0.6f;
        }

        return -lost;
    }
}
