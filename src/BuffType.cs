/// <summary>
/// A buff that wear gives; BagController listens for BAG_MAX.
/// </summary>
public enum BuffType
{
    BAG_MAX,
    DOG_FOOD_DEGREES,
    DOG_SPEED,
    DOG_LIGHT,
    TNT_PRICE,
    SELL_ITEM_GOLD,
    NO_DAMAGE_BY_STOP_FLY,
    NO_DAMAGE_BY_STONE_AND_TNT,
    FRIGHTEN_BLUE_ENEMY
}
