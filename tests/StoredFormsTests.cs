using System;
using System.Linq;

using Extentions;
using Xunit;

public class StoredFormsTests
{
    // EmptyBlockController saves its flags with SFHelper.SpriteFlagToString, and MapController and
    // EmptyBlockController read sprite names back with "...".StringToSpriteFlags(): every mix of
    // sides and corners with one revision must come back as it went out.
    [Fact]
    public void SpriteFlagsRoundTripThroughSpriteNames()
    {
        var revisions = new[] { SpriteFlags.Rev1, SpriteFlags.Rev2, SpriteFlags.Rev3, SpriteFlags.Rev4 };
        for (int sides = 0; sides < 16; sides++)
        {
            for (int corners = 0; corners < 16; corners++)
            {
                foreach (var rev in revisions)
                {
                    var flags = (SpriteFlags)sides | (SpriteFlags)(corners << 4) | rev;
                    string name = SFHelper.SpriteFlagToString(flags);

                    Assert.StartsWith("d_", name);
                    Assert.Equal(flags, name.StringToSpriteFlags());
                }
            }
        }
        Assert.Equal(SpriteFlags.Left | SpriteFlags.Top | SpriteFlags.Angle2 | SpriteFlags.Rev3, "d_lt_2_3".StringToSpriteFlags());
    }

    // MapController looks up direction | Direction.Up / Down in its vector table when digging
    // sideways, and the dog and the map walk Enum.GetValues(typeof(Direction)).
    [Fact]
    public void DirectionSidesCombineIntoDiagonals()
    {
        Assert.Equal(Direction.UpLeft, Direction.Left | Direction.Up);
        Assert.Equal(Direction.UpRight, Direction.Right | Direction.Up);
        Assert.Equal(Direction.DownLeft, Direction.Left | Direction.Down);
        Assert.Equal(Direction.DownRight, Direction.Right | Direction.Down);

        var values = Enum.GetValues(typeof(Direction)).Cast<Direction>().ToList();
        Assert.Equal(9, values.Count);
        Assert.Equal(9, values.Distinct().Count());
        Assert.Contains(Direction.Undefined, values);
    }
}
