using System;
using Xunit;

/// <summary>
/// The dog's digging, jetpack and fall, each game in its own process through the example (see
/// StartTests); the result is read back from the save.
/// </summary>
public class DigTests
{
    static double Param(string save, int id)
    {
        return Convert.ToDouble(StartTests.Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = " + id));
    }

    static long Dug(string save, int x, int y)
    {
        return StartTests.Count(save, "DBDataUBlock WHERE BlockType = 0 AND PositionX = " + x + " AND PositionY = " + y);
    }

    [Fact]
    public void AHeldSwipeDigsDownTheJetpacksFallHurtsAndARowZeroDigBesideTheHoleIsSaved()
    {
        string save = StartTests.NewSave();
        StartTests.Play(save, "wait 1\nswipe down\nwait 1\nquit\n");
        // One held swipe digs on, cell after cell.
        Assert.Equal(1L, Dug(save, 25, 0));
        Assert.Equal(1L, Dug(save, 25, -1));
        Assert.True(Param(save, 1000) < -1.5, "the dog went down two cells or more");

        // Deeper, then up: the jetpack climbs while the finger is held and the dog falls back to the
        // shaft's floor, about five cells, landing at a speed that the table counts as 9 cells.
        string log = StartTests.Play(save, "wait 1\nswipe down\nwait 1\nswipe up\nwait 1.5\nquit\n");
        Assert.DoesNotContain("Exception", log);
        Assert.True(Param(save, 1000) < -6, "the dog is back on the shaft's floor");
        Assert.InRange(Param(save, 800), 100 - 35, 100 - 35 + 1);

        // The dog in row 0 of the shaft (the cell under it filled again) digs right beside the hole.
        StartTests.Write(save, "UPDATE DBDataUBlock SET BlockType = 1, IsDigable = 1, Flags = '', RndSprites = '' WHERE PositionX = 25 AND PositionY = -1");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = -0.1 WHERE ParamID = 1000");
        log = StartTests.Play(save, "wait 1\nswipe right\nwait 1\nquit\n");
        Assert.DoesNotContain("Exception", log);
        Assert.Equal(1L, Dug(save, 26, 0));
        Assert.True(Param(save, 900) > 26, "the dog dug to the right");
        Assert.InRange(Param(save, 1000), -0.2, 0);
        Assert.Equal(52L * 90, StartTests.Count(save, "DBDataUBlock"));
    }
}
