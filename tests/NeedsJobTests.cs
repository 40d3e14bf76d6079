using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>
/// Energy, sleep and food, each played through the start (the example) from a game whose intro comic
/// is over: while a comic runs the needs stand still.
/// </summary>
public class NeedsJobTests
{
    // The example, its lines typed once the game has loaded, one every `pause` seconds of the clock:
    // a meal's first seconds are counted on the clock (DateTime.UtcNow), not in game time.
    static string PlayPaced(string save, string[] lines, int pause)
    {
        using (Process game = StartTests.Start(save))
        {
            var error = game.StandardError.ReadToEndAsync();
            string log = "", line;
            while ((line = game.StandardOutput.ReadLine()) != null && line != "> loaded")
                log += line + "\n";
            foreach (string typed in lines)
            {
                game.StandardInput.WriteLine(typed);
                game.StandardInput.Flush();
                Thread.Sleep(pause);
            }
            game.StandardInput.Close();
            log += game.StandardOutput.ReadToEnd();
            Assert.True(game.WaitForExit(300000), "the game did not end");
            return log + error.Result;
        }
    }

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

        // Game time running no faster than the clock: the first portion (100) is paid 2 s into the
        // meal, after which the next (100) can't be, so the meal goes on unpaid until 4 s of the clock
        // from its start, then ends (an eaten meal for the achievements; the dog may start the next)
        // though the top-up (about 60) could be paid.
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = 60 WHERE ParamID = 700");
        StartTests.Write(save, "UPDATE DBParametrData SET IntValue = 180 WHERE ParamID = 200");
        string meals = "SELECT Progress FROM DBAchievementData WHERE AchievementGuid = 'achievement-MISK_EAT'";
        double eaten = Convert.ToDouble(StartTests.Read(save, meals));
        PlayPaced(save, Enumerable.Repeat("wait 0.5", 17).ToArray(), 700);

        Assert.True(Convert.ToDouble(StartTests.Read(save, meals)) > eaten, "the meal ended");
        Assert.True(StartTests.Param(save, 200, "IntValue") <= 80, "the first portion paid");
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
