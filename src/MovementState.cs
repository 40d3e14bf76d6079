/// <summary>
/// What the dog is doing. The triggers and the bag read standing still under the names ground,
/// stay and simplyMoved; they are Idle, the only standing state the dog sets.
/// </summary>
public enum MovementState
{
    Idle,
    Run,
    Dig,
    Climb,
    Fall,
    JumpDown,
    CancelDig,

    ground = Idle,
    stay = Idle,
    simplyMoved = Idle
}
