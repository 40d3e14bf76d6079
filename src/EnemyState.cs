/// <summary>
/// An enemy's state, saved as an int in DBDataEnemy.
/// </summary>
public enum EnemyState
{
    None,
    Sleep,
    WakingUp,
    GoOut,
    Follow,
    FollowToCell,
    AgressiveFollow,
    Bite,
    Dig,
    GoToSleep,
    TestGo
}
