/// <summary>
/// An enemy's kind, saved as an int in DBDataEnemy.
/// </summary>
public enum EnemiesTypes
{
    SHELL,
    LINE,
    INCELLACTIVE,
    INCELLDIACTIVE
}
