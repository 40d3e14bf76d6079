using System;
using System.Linq;

/// <summary>
/// The modifiers that worn items give. A buff is on while any worn item has it; with nothing worn
/// every modifier is neutral (multipliers 1, bag bonus 0, damage as usual).
/// </summary>
public class BuffController : Singleton<BuffController>
{
    /// <summary>
    /// Raised with the item's buff when an item is put on or taken off.
    /// </summary>
    public static event Action<BuffType> onChangeBuff;

    /// <summary>
    /// Multiplier of food losses.
    /// </summary>
    public float dogFoodDegrees = 0.5f;

    public float dogSpeed = 1.25f;

    /// <summary>
    /// Multiplier of the light upgrade's depth in LightController's radius.
    /// </summary>
    public float dogLightModify = 1.5f;

    /// <summary>
    /// Places added to the bag.
    /// </summary>
    public int bagMaxModify = 5;

    public float tntPriceModify = 0.5f;

    public float sellItemGoldModify = 1.5f;

    public BuffController()
    {
        Instance = this;
    }

    void OnEnable()
    {
        WearController.Instance.OnWearChange += OnWearChange;
    }

    void OnDisable()
    {
        WearController.Instance.OnWearChange -= OnWearChange;
    }

    private void OnWearChange(string guid, WearState oldState, WearState newState)
    {
        // Only putting on or taking off changes a buff.
        if ((oldState == WearState.Used) == (newState == WearState.Used))
        {
            return;
        }

        if (onChangeBuff != null)
        {
            onChangeBuff(WearController.Instance.GetWearBehaviour(guid).buff);
        }
    }

    private bool IsBuffOn(BuffType buff)
    {
        return WearController.Instance.GetUsedWears().Any(wear => wear.buff == buff);
    }

    public float GetDogFoodDegrees()
    {
        return IsBuffOn(BuffType.DOG_FOOD_DEGREES) ? dogFoodDegrees : 1f;
    }

    public float GetDogSpeed()
    {
        return IsBuffOn(BuffType.DOG_SPEED) ? dogSpeed : 1f;
    }

    public float GetDogLightModify()
    {
        return IsBuffOn(BuffType.DOG_LIGHT) ? dogLightModify : 1f;
    }

    public int GetBagMaxMofidy()
    {
        return IsBuffOn(BuffType.BAG_MAX) ? bagMaxModify : 0;
    }

    public float GetTNTPriceModify()
    {
        return IsBuffOn(BuffType.TNT_PRICE) ? tntPriceModify : 1f;
    }

    public float GetSellItemGoldModify()
    {
        return IsBuffOn(BuffType.SELL_ITEM_GOLD) ? sellItemGoldModify : 1f;
    }

    public bool CanDamageByStopFly()
    {
        return !IsBuffOn(BuffType.NO_DAMAGE_BY_STOP_FLY);
    }

    public bool CanDamageByStoneAndTnt()
    {
        return !IsBuffOn(BuffType.NO_DAMAGE_BY_STONE_AND_TNT);
    }

    public bool CanFrightenBlueEnemy()
    {
        return IsBuffOn(BuffType.FRIGHTEN_BLUE_ENEMY);
    }
}
