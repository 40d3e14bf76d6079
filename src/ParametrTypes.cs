/// <summary>
/// Parameter ids (DBParametrData rows), as ints that the callers pass without a cast.
/// </summary>
public static class ParametrTypes
{
    public const int CRYSTALS_IN_WALLET = 2500;
    public const int AD_IN_WALLET = 2600;
    public const int REMOVED_ITEMS_IN_BAG_DATA = 2700;
}
