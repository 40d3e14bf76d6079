/// <summary>
/// A collection shelf's state: not completed, completed and waiting for its award, awarded.
/// </summary>
public enum ShelfStates
{
    NotCompleted,
    Completed,
    Awarded
}
