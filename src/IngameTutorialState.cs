/// <summary>
/// The state of an in-game hint; NOT_STARTED is 0, as BagController compares it with 0.
/// </summary>
public enum IngameTutorialState
{
    NOT_STARTED = 0,
    STARTED,
    ACTIVE,
    SECOND_STAGE,
    THIRD_STAGE,
    FINISHED
}
