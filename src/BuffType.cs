/// <summary>
/// A buff that wear gives; BagController listens for BAG_MAX.
/// </summary>
public enum BuffType
{
    BAG_MAX
}
