/// <summary>
/// A useable item's kind, saved as an int in DBDataUseableItem; the code names no kind.
/// </summary>
public enum UseableItemsTypes
{
}
