using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Collections, the comics replay and achievements, each played through the example from the start.
/// </summary>
public class CollectionsTests
{
    const string Money = "SELECT IntValue FROM DBParametrData WHERE ParamID = 200";

    [Fact]
    public void DiggingCellsCompletesADigCellStageWhoseAwardIsTaken()
    {
        string save = StartTests.NewSave();
        string log = StartTests.Play(save, "wait 1\nswipe down\nwait 1\nswipe right\nwait 2\nswipe right\nwait 2\n"
            + "tap AchievementsButton\nwait 1\ntap AchievementClaim\nwait 2\ntap AchievementAwardOk\nwait 2\nquit\n");

        Assert.DoesNotContain("> nothing named", log);
        Assert.DoesNotContain("Exception", log);
        Assert.Contains("PlayGames: increment achievement_DIG_CELL_1 by 1", log);
        // The award of the first stage (50 coins) is given, and the second stage starts from nothing.
        Assert.Equal(550L, Convert.ToInt64(StartTests.Read(save, Money)));
        string row = "FROM DBAchievementData WHERE AchievementGuid = 'achievement-DIG_CELL'";
        Assert.Equal(1L, Convert.ToInt64(StartTests.Read(save, "SELECT CurrentStageIndex " + row)));
        Assert.Equal(0L, Convert.ToInt64(StartTests.Read(save, "SELECT Status " + row)));
        Assert.Equal(20L, StartTests.Count(save, "DBAchievementData"));
    }

    [Fact]
    public void AWholeCollectionDugLetsItsAwardBeTaken()
    {
        string save = StartTests.NewSave();
        StartTests.Play(save, "quit\n");
        // The first collection's three finds, buried in the row that the dog digs to the right from the
        // bottom of its shaft.
        Assert.Equal(3, StartTests.Write(save, "UPDATE DBDataItem SET PositionX = 26 + CAST(substr(Guid, 13, 1) AS INTEGER), PositionY = -3 "
            + "WHERE Guid LIKE '6f1c2a0e-041%' AND CAST(substr(Guid, 13, 1) AS INTEGER) < 3"));

        string log = StartTests.Play(save, "wait 1\nswipe down\nwait 1\nswipe right\nwait 2\nswipe right\nwait 3\n"
            + "tap CollectionsButton\nwait 1\ntap CollectionAward2\ntap CollectionAward1\nwait 2\ntap CollectionAwardTake\nwait 2\nquit\n");

        Assert.Contains("> nothing named CollectionAward2", log);
        Assert.DoesNotContain("> nothing named CollectionAward1", log);
        Assert.DoesNotContain("Exception", log);
        string data = (string)StartTests.Read(save, "SELECT ObjectValue FROM DBParametrData WHERE ParamID = 4500");
        Assert.Matches("<CollectionCollected>(\\s*<string>6f1c2a0e-041[012][^<]*</string>){3}\\s*</CollectionCollected>", data);
        Assert.Matches("000000000500</Guid>\\s*<state>Awarded<", data);
        Assert.Matches("000000000501</Guid>\\s*<state>NotCompleted<", data);
        // Its award is its wear, the Helmet, put on; the money stays.
        Assert.Equal("6f1c2a0e-0607-4000-8000-000000000607", StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 5000"));
        Assert.Equal(500L, Convert.ToInt64(StartTests.Read(save, Money)));
    }

    [Fact]
    public void AFinishedComicPlaysAgainFromItsElement()
    {
        string save = StartTests.NewSave();
        string taps = "";
        for (int i = 0; i < 6; i++)
            taps += "tap Comics1(Clone)\nwait 2\n";
        string log = StartTests.Play(save, "wait 1\n" + taps + "tap Comics1(Clone)\n"
            + "tap CollectionsButton\nwait 1\ntap ComicsReplay1\nwait 1\n" + taps + "tap Comics1(Clone)\nquit\n");

        // Each play takes six taps; the seventh finds no comic.
        Assert.Equal(2, Regex.Matches(log, "> nothing named Comics1\\(Clone\\)").Count);
        Assert.DoesNotContain("> nothing named ComicsReplay1", log);
        Assert.Contains("\"comics_1\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
    }
}
