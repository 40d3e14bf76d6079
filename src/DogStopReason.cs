/// <summary>
/// Why the dog was stopped; a death stop is not replaced by a later one.
/// </summary>
public enum DogStopReason
{
    Just,
    Sleep,
    Death
}
