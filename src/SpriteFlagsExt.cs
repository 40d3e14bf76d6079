/// <summary>
/// Bit tests on SpriteFlags: with value A|B and flag A|C, HasFlag is false because C is missing,
/// NoFlag is false because A is shared, and SetFlag gives A|B|C.
/// </summary>
public static class SpriteFlagsExt
{
    public static bool HasFlag(SpriteFlags value, SpriteFlags flag)
    {
        return (value & flag) == flag;
    }

    public static bool NoFlag(SpriteFlags value, SpriteFlags flag)
    {
        return (value & flag) == 0;
    }

    public static SpriteFlags SetFlag(SpriteFlags value, SpriteFlags flag)
    {
        return value | flag;
    }


}
