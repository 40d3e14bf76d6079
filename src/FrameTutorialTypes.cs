/// <summary>
/// The tutorial frames, in the order of the first game's tutorial. Each name is also the frame's
/// resource and text key.
/// </summary>
public enum FrameTutorialTypes
{
    NONE,
    MOVE,
    DIG,
    PARAMS,
    PARAM_FOOD,
    PARAM_BAG,
    PARAM_ENERGY,
    PARAM_FEAR,
    PARAM_HEALTH,
    ITEMS,
    USEABLE_ITEMS,
    COLLECTIONS,
    CHEST,
    ENEMIES,
    PORTAL
}
