using System;

/// <summary>
/// What an empty block's sprite shows: the filled sides, the outer corners 1-4 and one of four
/// drawing revisions, each a bit of its own (SFHelper writes and reads them as sprite names, and
/// MapController keys its sorted sprite table by them).
/// </summary>
[Flags]
public enum SpriteFlags
{
    Left = 1,
    Top = 2,
    Right = 4,
    Bottom = 8,
    Angle1 = 16,
    Angle2 = 32,
    Angle3 = 64,
    Angle4 = 128,
    Rev1 = 256,
    Rev2 = 512,
    Rev3 = 1024,
    Rev4 = 2048
}
