/// <summary>
/// The state of an object that opens with time.
/// </summary>
public enum TimeBasedObjectState
{
    CLOSED
}
