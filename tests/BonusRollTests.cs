using System;
using System.IO;
using Xunit;

/// <summary>
/// The daily bonus and the roll, each game in its own process through the example (see StartTests),
/// from a game whose intro comic is over. The day of the bonus is the saved one set back, never the
/// clock.
/// </summary>
public class BonusRollTests
{
    const string Tnt = "6f1c2a0e-0103-4000-8000-000000000103";
    const string Beacon = "6f1c2a0e-0104-4000-8000-000000000104";
    const string Parachute = "6f1c2a0e-0602-4000-8000-000000000602";

    static long Param(string save, int id)
    {
        return Convert.ToInt64(StartTests.Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = " + id));
    }

    static string Bag(string save)
    {
        return (string)StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 1400");
    }

    // A day back for the bonus's saved day (2300), so that the next start is the next day.
    static void NextDay(string save)
    {
        StartTests.Write(save, "UPDATE DBParametrData SET DateTimeValue = datetime(DateTimeValue, '-1 day') WHERE ParamID = 2300");
    }

    [Fact]
    public void TheDogWalksIntoTheDailyBonusAndGetsTheDaysAwardOnceThatDay()
    {
        // A new game's chest lies by the kennel, a swipe to the left: the first day gives 100 coins.
        string save = StartTests.NewGame("wait 1\nswipe left\nwait 2\ntap GetDailyBonus\nwait 1\nquit\n");
        Assert.Equal(500L + 100, Param(save, 200));
        Assert.Equal(1L, Convert.ToInt64(StartTests.Read(save, "SELECT BoolValue FROM DBParametrData WHERE ParamID = 2300")));

        string log = StartTests.Play(save, "wait 1\nswipe right\nwait 1\nswipe left\nwait 2\ntap GetDailyBonus\nwait 1\nquit\n");

        Assert.Contains("> nothing named GetDailyBonus", log);
        Assert.Equal(500L + 100, Param(save, 200));
    }

    [Fact]
    public void AnUnclaimedRewardIsDroppedOnTheNextDayAndABeaconDayGivesItsItemWhenTheBeaconIsHad()
    {
        // The beacon bought, the first day's chest opened and its shop page closed unclaimed.
        string save = StartTests.NewGame("wait 1\ntap OpenShop\nwait 1\ntap BuyBeacon\nwait 1\ntap DonatClose\nwait 1\n"
            + "swipe left\nwait 2\ntap DonatClose\nwait 1\nquit\n");
        Assert.Equal(500L - 100, Param(save, 200));
        Assert.Equal(1L, StartTests.Count(save, "DBParametrData WHERE ParamID = 2400"));

        // The next day's chest, at the home's door, gives the second day's TNT, not the first day's coins.
        NextDay(save);
        StartTests.Play(save, "wait 1\nswipe right\nwait 2\ntap GetDailyBonus\nwait 1\nquit\n");

        Assert.Equal(500L - 100, Param(save, 200));
        Assert.Contains(Tnt, Bag(save));
        Assert.Equal(0L, StartTests.Count(save, "DBParametrData WHERE ParamID = 2400"));

        // The fourth day gives a beacon while one is not had; with the beacon in the bag, a crystal.
        NextDay(save);
        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 2 WHERE ParamID = 2300");
        StartTests.Play(save, "wait 1\nswipe left\nwait 2\ntap GetDailyBonus\nwait 1\nquit\n");

        Assert.Equal(6L + 1, Param(save, 2500));
        Assert.Equal(3L, Param(save, 2300));
        Assert.Contains(Beacon, Bag(save));
    }

    [Fact]
    public void TheSixthDayPutsOnTheParachuteAndAFallAfterAFlightCostsNoHealth()
    {
        // The first day's chest opened unclaimed; the fifth day (a streak of 4) was yesterday.
        string save = StartTests.NewGame("wait 1\nswipe left\nwait 2\ntap DonatClose\nwait 1\nquit\n");
        NextDay(save);
        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 4 WHERE ParamID = 2300");

        // The README's shaft of 8 cells, flown up and fallen back: 35 health without the Parachute.
        StartTests.Play(save, "wait 1\nswipe right\nwait 2\ntap GetDailyBonus\nwait 1\ntap DonatClose\nwait 1\n"
            + "swipe down\nwait 1\nswipe down\nwait 1\nswipe up\nwait 2\nquit\n");

        Assert.Equal(Parachute, StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 5000"));
        Assert.Equal(100.0, StartTests.Param(save, 800));
    }

    // Two balls found (2200: the count, and the roll opened), the dog a swipe from the roll (x 12).
    static string Balls(int count)
    {
        string save = StartTests.NewGame();
        StartTests.Write(save, "INSERT INTO DBParametrData (Level, ParamID, FloatValue, DateTimeValue, StringValue, IntValue, BoolValue, ObjectValue, ObjectValueType)"
            + " VALUES (0, 2200, 0, '0001-01-01 00:00:00', '', " + count + ", 1, '', '')");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 15 WHERE ParamID = 900");
        return save;
    }

    [Fact]
    public void ADogWithTwoBallsRollsGetsTheWinningSlotsPrizeAndSpendsABall()
    {
        string save = Balls(2);

        StartTests.Play(save, "wait 0.5\nswipe left\nwait 2\ntap Roll\nwait 5\nquit\n");

        // The slots: 50 coins, a crystal, a TNT; the prize is given as the award screen closes.
        string won = (Param(save, 200) - 500) + " coins, " + (Param(save, 2500) - 6) + " crystals, TNT " + Bag(save).Contains(Tnt);
        Assert.Contains(won, new[] { "50 coins, 0 crystals, TNT False", "0 coins, 1 crystals, TNT False", "0 coins, 0 crystals, TNT True" });
        Assert.Equal(1L, Param(save, 2200));
    }

    [Fact]
    public void AVideoGivesAFreeBallOnceInFourHoursAndItsTimeIsSavedWhenTheCountIsUnchanged()
    {
        string save = Balls(1);

        // A roll spends the ball and the video gives it back; the second video is refused.
        StartTests.Play(save, "wait 0.5\nswipe left\nwait 2\ntap Roll\nwait 4.5\ntap RollVideo\nwait 0.5\ntap RollVideo\nwait 0.5\nquit\n");

        Assert.Equal(1L, Param(save, 2200));
        Assert.Equal(1L, StartTests.Count(save, "DBParametrData WHERE ParamID = 3200"));
    }
}
