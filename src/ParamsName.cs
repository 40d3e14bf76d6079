/// <summary>
/// Parameter ids (DBParametrData rows) of the save itself: the intro was watched, so a save
/// exists; the legacy store was migrated. Apart from the literal ids that src uses.
/// </summary>
public enum ParamsName
{
    IntroIsWatched = 1900,
    Migrated = 2000
}
