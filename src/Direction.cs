using System;

/// <summary>
/// A side of a map cell. The four sides are single bits and the diagonals are their unions, so
/// Left | Up is UpLeft; Undefined is the cell itself. These nine are all the values there are.
/// </summary>
[Flags]
public enum Direction
{
    Undefined = 0,
    Left = 1,
    Up = 2,
    Right = 4,
    Down = 8,
    UpLeft = Up | Left,
    UpRight = Up | Right,
    DownLeft = Down | Left,
    DownRight = Down | Right
}
