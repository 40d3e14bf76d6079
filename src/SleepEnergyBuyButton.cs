using UnityEngine;

/// <summary>
/// A button offered while the dog sleeps outside the kennel with little energy; SleepController
/// shows and hides it.
/// </summary>
public class SleepEnergyBuyButton : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
