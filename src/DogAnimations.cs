/*
 * Lists every dog animation state, plus a comparer that tests and hashes them by their integer
 * values. The comparer can be handed to a Dictionary or HashSet keyed by DogAnimations.
 */
using System.Collections.Generic;

public enum DogAnimations {
    None,
    Idle,
    Run,
    Jump,
    ContinueJump,
    Fall,
    Roll,
    ToBone,
    Flight,
    FallFall,
    Die,
    FlyDie,
    SpawnFromHouse,
    RocketHouse,
    FastRun,
    Victory,
    RunIdle,
    StandartRun,

    FlyStart,
    Back,
    Pull,
    Charge,
    Shoot,
    FallFromAir,

    StartPill,
    Boots,

    Dig,
    DigDown,
    JetPack,
    JumpDown,
    FlyDown,
    Pi,
    Pi_idle,
    IdleOfOf,
    IdleSmell,
    Scent,
    SlowRun,
    FearIdle,
    SleepIdle,
    EatIdle,
    FoodIsComing,
    FoodEnd,
    Death,
    DeathIdle,
}

public struct DogAnimationsComparer : IEqualityComparer<DogAnimations> {

    public bool Equals(DogAnimations x, DogAnimations y) {
        return x == y;
    }

    public int GetHashCode(DogAnimations obj) {
        // Uses the enum's underlying number, e.g. None 0, Idle 1, Run 2, so distinct values never
        // share a hash.
        return (int)obj;
    }
}
