/// <summary>
/// The events that advance an achievement stage.
/// </summary>
public enum AchievementConditionTypes
{
    DIG_CELL,
    DIG_ITEM,
    DIG_FULL_DINO,
    DOG_RUN,
    DOG_FALL,
    DROP_STONE,
    BLOCK_EXPLODE,
    KILL_ENEMY,
    GO_AWAY_FROM_ENEMY,
    ENEMY_GO_OUT_BY_LIGHT,
    GET_MONEY,
    BUY_ITEM_SHOP,
    GET_DAILY_BONUS,
    ROLL,
    MISK_EAT,
    PEE_ON_TREE,
    SLEEP_UNDERGROUND,
    LOOK_FOR_BIRD,
    FBLOGIN,
    FBSHARE
}
