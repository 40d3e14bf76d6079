using System;
using System.IO;
using Xunit;

/// <summary>
/// Death and revive, played through the start (the example) from a game whose intro comic is over.
/// </summary>
public class DeathTests
{
    // A parameter's row as the game writes it (empty texts, not nulls).
    static void Insert(string save, int id, string date, int intValue, int boolValue)
    {
        StartTests.Write(save, "INSERT INTO DBParametrData (Level, ParamID, FloatValue, DateTimeValue, StringValue, IntValue, BoolValue, "
            + "ObjectValue, ObjectValueType) VALUES (0, " + id + ", 0, " + date + ", '', " + intValue + ", " + boolValue + ", '', '')");
    }

    [Fact]
    public void ADogLowOnHealthDiesOfAFallAndItsFirstReviveIsFreeAtTheKennel()
    {
        // A shaft of 8 cells under the start (x 25); the dog is put back on the surface over it with 5 health.
        string save = StartTests.NewGame("wait 1\nswipe down\nwait 1\nswipe down\nwait 1\nquit\n");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 5 WHERE ParamID = 800");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 1.02 WHERE ParamID = 1000");

        // It jumps in and the fall kills it; the countdown shows the revive button, tapped before the
        // game's first save.
        string log = StartTests.Play(save, "wait 1\nswipe down\nwait 2\ntap ReviveButton\nwait 2\nquit\n");

        Assert.DoesNotContain("> nothing named ReviveButton", log);
        Assert.DoesNotContain("NullReferenceException", log);
        Assert.Equal(1.0, StartTests.Param(save, 3000, "BoolValue"));
        Assert.Equal(0.0, StartTests.Param(save, 500, "BoolValue"));
        Assert.Equal(6.0, StartTests.Param(save, 2500, "IntValue"));
        Assert.Equal(100.0, StartTests.Param(save, 800));
        Assert.InRange(StartTests.Param(save, 900), 19.5, 20.5);
        Assert.InRange(StartTests.Param(save, 1000), 0.9, 1.1);

        // Back over the shaft with 5 health, it dies again; this revive is paid (a base of 4 for the
        // full hour) with no row 500 yet, and the quit is the first save since the death.
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = CASE ParamID WHEN 800 THEN 5 ELSE 25 END WHERE ParamID IN (800, 900)");
        log = StartTests.Play(save, "wait 1\nswipe down\nwait 2\ntap ReviveButton\nwait 2\nquit\n");

        Assert.DoesNotContain("NullReferenceException", log);
        Assert.Equal(1.0, StartTests.Param(save, 500, "IntValue"));
        Assert.Equal(2.0, StartTests.Param(save, 2500, "IntValue"));
        Assert.Equal(100.0, StartTests.Param(save, 800));
    }

    [Fact]
    public void APaidReviveCostsItsPriceAndTooFewCrystalsOpenTheShop()
    {
        // Dead for half an hour of the hour, the free revive and one paid revive used: the next one's
        // base price is 6 crystals, half of it for the half hour left.
        string save = StartTests.NewGame();
        Insert(save, 500, "'0001-01-01 00:00:00'", 1, 1);
        Insert(save, 3000, "'0001-01-01 00:00:00'", 0, 1);
        Insert(save, 300, "datetime('now', '+1800 seconds')", 0, 0);
        Insert(save, 400, "datetime('now', '-1800 seconds')", 0, 0);
        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 2 WHERE ParamID = 2500");

        string log = StartTests.Play(save, "wait 1\ntap ReviveButton\nwait 1.5\ntap DonatClose\nwait 1\nquit\n");

        Assert.DoesNotContain("> nothing named DonatClose", log);
        Assert.Equal(2.0, StartTests.Param(save, 2500, "IntValue"));
        Assert.Equal(1.0, StartTests.Param(save, 500, "BoolValue"));

        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 5 WHERE ParamID = 2500");
        StartTests.Play(save, "wait 1\ntap ReviveButton\nwait 2\nquit\n");

        Assert.Equal(2.0, StartTests.Param(save, 2500, "IntValue"));
        Assert.Equal(0.0, StartTests.Param(save, 500, "BoolValue"));
        Assert.Equal(2.0, StartTests.Param(save, 500, "IntValue"));
    }
}
