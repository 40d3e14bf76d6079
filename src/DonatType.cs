/// <summary>
/// Which content the shop popup shows.
/// </summary>
public enum DonatType
{
    DONAT,
    ENERGY,
    ACTION,
    END_GAME,
    BONUS,
    SCROll_ACTION
}
