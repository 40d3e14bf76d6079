/// <summary>
/// The in-game hints. Each name is also the PlayerPrefs key that marks the hint finished.
/// </summary>
public enum IngameTutorialTypes
{
    MOVE,
    BAG,
    FOOD,
    SLEEP,
    FEAR,
    FIRST_COMICS,
    FIRST_STICKER
}
