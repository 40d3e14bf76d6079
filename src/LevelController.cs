/// <summary>
/// The level that every saved record is tagged with (DBDataAbstract.level); the queries of the
/// legacy store read currentLevel by reflection.
/// </summary>
public static class LevelController
{
    public static int currentLevel;
}
