using System;
using System.IO;
using Xunit;

/// <summary>
/// Energy, sleep and food, each played through the start (the example) from a game whose intro comic
/// is over: while a comic runs the needs stand still.
/// </summary>
public class NeedsJobTests
{
    [Fact]
    public void ADogLowOnEnergySleepsAndTheWakeButtonWakesItAtTheKennelWithTheSleepCreditedThenItEatsAtHomeForTheMissingFood()
    {
        string save = StartTests.NewGame();
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 5 WHERE ParamID = 600");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 23 WHERE ParamID = 900");

        // The dog runs to the kennel (x 20) and falls asleep when the finger is lifted.
        Assert.Contains("> nothing named UnlimEnergyButton", StartTests.Play(save, "wait 1\ntap UnlimEnergyButton\nswipe left\nwait 2\nquit\n"));
        Assert.Equal(1.0, StartTests.Param(save, 1100, "BoolValue"));
        Assert.InRange(StartTests.Param(save, 900), 19.5, 20.5);

        // Two hours asleep (the saved time of the sleep set back) credit 15 energy on the resume.
        StartTests.Write(save, "UPDATE DBParametrData SET DateTimeValue = datetime(DateTimeValue, '-2 hours') WHERE ParamID = 1100");
        // Awake, it eats at home: the few units of food missing at 100 gold a unit, of its 500.
        string log = StartTests.Play(save, "wait 1\ntap WakeUpButton\nwait 1\ntap HomeEatButton\nwait 1\nquit\n");

        Assert.DoesNotContain("> nothing named WakeUpButton", log);
        Assert.Equal(0.0, StartTests.Param(save, 1100, "BoolValue"));
        Assert.InRange(StartTests.Param(save, 600), 19.5, 20.5);
        Assert.InRange(StartTests.Param(save, 900), 19.5, 20.5);
        Assert.InRange(StartTests.Param(save, 200, "IntValue"), 1, 499);
        Assert.True(StartTests.Param(save, 700) > 99, "the food is full");
    }

    [Fact]
    public void AHungryDogAtTheBowlEatsAPortionForItsPriceAndNotWithoutIt()
    {
        string save = StartTests.NewGame();
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 75 WHERE ParamID = 700");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 18 WHERE ParamID = 900");

        StartTests.Play(save, "wait 8\nquit\n");

        // A quarter of the maximum (25) for 4 gold a unit; at 95% the meal ends.
        Assert.Equal(400.0, StartTests.Param(save, 200, "IntValue"));
        Assert.InRange(StartTests.Param(save, 700), 90, 100);

        // With less gold than the next portion costs (100), the dog does not eat.
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 60 WHERE ParamID = 700");
        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 50 WHERE ParamID = 200");
        StartTests.Play(save, "wait 8\nquit\n");

        Assert.Equal(50.0, StartTests.Param(save, 200, "IntValue"));
        Assert.True(StartTests.Param(save, 700) < 60, "no food without its price");
    }

    [Fact]
    public void DiggingSpendsFoodAndEnergy()
    {
        string save = StartTests.NewGame("wait 1\nswipe down\nwait 1\nquit\n");

        Assert.True(StartTests.Param(save, 1000) < 0.5, "the dog dug down");
        // Standing the run's 4 seconds costs 0.04 energy and under 3 food; the dug block 0.5 and 2.
        Assert.True(StartTests.Param(save, 600) < 99.6, "energy");
        Assert.True(StartTests.Param(save, 700) < 96, "food");
    }
}
