using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Owns the dog's wear: which pieces are bought and worn, the share reward, and their record
/// (parameter 5000: the worn wear GUIDs, comma separated).
/// </summary>
public class WearController : Singleton<WearController>
{
    public const int WEAR_PARAM_ID = 5000;

    public WearBehaviour[] wears = new WearBehaviour[0];
    public WearBehaviour shareWear;

    public event Action<string, WearState, WearState> OnWearChange;

    private Dictionary<string, WearState> states = new Dictionary<string, WearState>();
    private DBParametrData data;
    private bool changed;

    public WearController()
    {
        Instance = this;
    }

    void Awake()
    {
        data = Singleton<DBController>.Instance.GetParamData(WEAR_PARAM_ID);
        if (data != null && !string.IsNullOrEmpty(data.StringValue))
        {
            foreach (string guid in data.StringValue.Split(','))
            {
                states[guid] = WearState.Used;
            }
        }
    }

    public WearState GetStateOfWear(WearBehaviour wear)
    {
        WearState state;
        return states.TryGetValue(wear.ItemGUIDString, out state) ? state : WearState.NONE;
    }

    public List<WearBehaviour> GetUsedWears()
    {
        return wears.Where(wear => GetStateOfWear(wear) == WearState.Used).ToList();
    }

    public WearBehaviour GetWearBehaviour(string guid)
    {
        return wears.FirstOrDefault(wear => wear.ItemGUIDString == guid);
    }

    /// <summary>
    /// A wear with the buff that the player does not have yet, or null when all are had.
    /// </summary>
    public WearBehaviour GetNotSoldItemByBuff(BuffType buff)
    {
        return wears.FirstOrDefault(wear => wear.buff == buff && GetStateOfWear(wear) == WearState.NONE);
    }

    public void SetWearAsBoughtAndPutOn(WearBehaviour wear)
    {
        WearState oldState = GetStateOfWear(wear);
        states[wear.ItemGUIDString] = WearState.Used;
        changed = true;
        if (OnWearChange != null)
        {
            OnWearChange(wear.ItemGUIDString, oldState, WearState.Used);
        }
    }

    /// <summary>
    /// The reward for sharing the game: the share wear, bought and put on.
    /// </summary>
    public void GetShareAwardItem()
    {
        SetWearAsBoughtAndPutOn(shareWear);
    }

    public bool IsShareWearSolded()
    {
        return GetStateOfWear(shareWear) != WearState.NONE;
    }

    public void Save(bool full)
    {
        if (!changed && !full)
        {
            return;
        }
        if (data == null)
        {
            data = new DBParametrData(WEAR_PARAM_ID);
        }
        data.StringValue = string.Join(",", states.Where(pair => pair.Value == WearState.Used).Select(pair => pair.Key).ToArray());
        Singleton<DBController>.Instance.AddObject<DBParametrData>(data, false);
        changed = false;
    }
}
