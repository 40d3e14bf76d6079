/// <summary>
/// Parameter ids (DBParametrData rows) that DBController reads and writes. COLLECTION and PORTAL
/// are the records that CollectionController (4500) and PortalController (4900) read.
/// </summary>
public enum SaveParamType
{
    COLLECTION = 4500,
    VERSION = 4600,
    MAP_VERSION = 4700,
    PORTAL = 4900
}
