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
}
