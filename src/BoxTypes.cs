/// <summary>
/// A box's kind, saved as an int in DBDataBox.
/// </summary>
public enum BoxTypes
{
    SIMPLE,
    EXPENSIVE,
    RARE
}
