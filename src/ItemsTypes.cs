/// <summary>
/// A saved item's kind, stored as an int in DBDataItem.
/// </summary>
public enum ItemsTypes
{
    Normal,
    Useable,
    ACHIEVEMENT
}
