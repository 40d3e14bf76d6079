using UnityEngine;

/// <summary>
/// A collection of found items and its reward: a wear if set and not had yet, else crystals if
/// crystalReward is above zero, else moneyReward gold.
/// </summary>
public class Collection : MonoBehaviour
{
    public string Name;
    public int indexInWindow;
    public int crystalReward;
    public int moneyReward;
    public WearBehaviour wear;

    public GuidForObject GetGuid()
    {
        return GetComponent<GuidForObject>();
    }

    public void TakeReward()
    {
        if (wear != null && Singleton<WearController>.Instance.GetStateOfWear(wear) == WearState.NONE)
        {
            Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(wear);
        }
        else if (crystalReward > 0)
        {
            Singleton<CrystalController>.Instance.AddCrystals(crystalReward);
        }
        else
        {
            Singleton<MoneyController>.Instance.AddMoney(moneyReward);
        }
    }
}
