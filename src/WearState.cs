/// <summary>
/// The state of a piece of wear.
/// </summary>
public enum WearState
{
    NONE,
    Used
}
