using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Falling stones and the chests in the ground, each played through the start (the example) from a
/// game whose intro comic is over, the dog set beside the stone or chest in the save (see StartTests).
/// </summary>
public class StonesChestsTests
{
    // The example, its lines typed once the game has loaded and 3 s of the clock have passed since:
    // a stone shakes 3 s of the clock (DateTime.UtcNow), not of game time, before it falls.
    static string PlayAfterTheShake(string save, string lines)
    {
        using (Process game = StartTests.Start(save))
        {
            var error = game.StandardError.ReadToEndAsync();
            string log = "", line;
            while ((line = game.StandardOutput.ReadLine()) != null && line != "> loaded")
                log += line + "\n";
            Thread.Sleep(3100);
            game.StandardInput.Write(lines);
            game.StandardInput.Close();
            log += game.StandardOutput.ReadToEnd();
            Assert.True(game.WaitForExit(300000), "the game did not end");
            return log + error.Result;
        }
    }

    [Fact]
    public void AStonesSoundFarFromTheDogIsOffAndComesBackWhenTheDogComesNear()
    {
        EngineHost.Reset();
        AudioDistanceSource sound = null;
        EngineHost.LoadScene(() =>
        {
            GameObject stone = new GameObject("RoundStone");
            sound = stone.AddComponent<AudioDistanceSource>();
            sound.source = stone.AddComponent<AudioSource>();
            sound.maxDistance = 10;
            sound.AutoPlayDisabled = true;
        });

        // Past 13 units the source is turned off; 4 units away it is on again at 0.6 of its volume.
        DogBehaviour.DOG_POS_IN_CURRENT_FRAME = new Vector3(20, 0, 0);
        sound.StartPlay(new AudioClip { name = "RockFall" });
        Assert.False(sound.source.enabled);
        DogBehaviour.DOG_POS_IN_CURRENT_FRAME = new Vector3(4, 0, 0);
        EngineHost.Step(0.02f);

        Assert.True(sound.source.enabled);
        Assert.Equal(0.6f, sound.source.volume, 3);
    }

    [Fact]
    public void AStoneUnderminedOverTheDogFallsOnItAndBreaks()
    {
        string save = StartTests.NewGame();
        // A round stone resting in the ground (its y saved negated) over a plain cell with ground under it.
        string stone = (string)StartTests.Read(save, "SELECT CAST(s.PositionX AS INTEGER) || ' ' || CAST(s.PositionY AS INTEGER) FROM DBDataStone s "
            + "JOIN DBDataUBlock a ON a.PositionX = s.PositionX AND a.PositionY = -s.PositionY - 1 AND a.BlockType = 1 AND a.IsDigable = 1 "
            + "JOIN DBDataUBlock b ON b.PositionX = a.PositionX AND b.PositionY = a.PositionY - 1 AND b.BlockType = 1 "
            + "WHERE s.Circle = 1 AND s.PositionY BETWEEN 2 AND 12 AND (a.PositionX, a.PositionY) NOT IN (SELECT PositionX, PositionY FROM DBDataItem "
            + "UNION SELECT PositionX, PositionY FROM DBDataBox UNION SELECT PositionX, PositionY FROM DBDataKey UNION SELECT PositionX, PositionY FROM DBDataUseableItem) "
            + "ORDER BY s.OID LIMIT 1");
        string[] at = stone.Split(' ');
        int x = int.Parse(at[0]), y = -int.Parse(at[1]);
        long stones = StartTests.Count(save, "DBDataStone");
        // The cell under the stone dug, the dog standing in it.
        StartTests.Write(save, "UPDATE DBDataUBlock SET BlockType = 0, IsDigable = 0 WHERE PositionX = " + x + " AND PositionY = " + (y - 1));
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = " + x + " WHERE ParamID = 900");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = " + (y - 1) + " - 0.1 WHERE ParamID = 1000");

        string log = PlayAfterTheShake(save, "wait 2\nquit\n");

        Assert.DoesNotContain("Exception", log);
        Assert.Equal(0L, StartTests.Count(save, "DBDataStone WHERE PositionX = " + x + " AND PositionY = " + -y));
        // (0.45 + 0.4) * 15 for the two radii, then what the dog heals underground in 2 s.
        Assert.InRange(StartTests.Param(save, 800), 100 - 12.75, 100 - 12.75 + 3);
        Assert.InRange(StartTests.Param(save, 1000), y - 1.2, y - 1);
        // Each stone that fell (and broke) counts once.
        object counted = StartTests.Read(save, "SELECT Progress FROM DBAchievementData WHERE AchievementGuid = 'achievement-DROP_STONE'");
        Assert.Equal(stones - StartTests.Count(save, "DBDataStone"), Convert.ToInt64(counted));
    }

    [Fact]
    public void TheDogWithTheChestsKeyOpensItAndGetsTheAward()
    {
        string save = StartTests.NewGame();
        string key = (string)StartTests.Read(save, "SELECT Guid FROM DBDataKey");
        // The key among the dog's keys; the dog in the room above the chest that the layer's template dug.
        StartTests.Write(save, "UPDATE DBParametrData SET StringValue = '<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfSaveItemData>"
            + "<SaveItemData><item>" + key + "</item><count>1</count><pairKey>0</pairKey></SaveItemData></ArrayOfSaveItemData>' WHERE ParamID = 1500");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = (SELECT PositionX FROM DBDataBox WHERE Guid <> '') WHERE ParamID = 900");
        StartTests.Write(save, "UPDATE DBParametrData SET FloatValue = (SELECT PositionY + 0.9 FROM DBDataBox WHERE Guid <> '') WHERE ParamID = 1000");

        // Resumed there, the dog moves once (the swipe finds the chest's block not to dig) and stands.
        string log = StartTests.Play(save, "wait 1\nswipe down\nwait 2\nquit\n");

        Assert.DoesNotContain("Exception", log);
        Assert.Equal(0L, Convert.ToInt64(StartTests.Read(save, "SELECT IsClosed FROM DBDataBox WHERE Guid <> ''")));
        Assert.DoesNotContain(key, (string)StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 1500"));
        // The chest's award: a coin.
        Assert.Equal(501.0, StartTests.Param(save, 200, "IntValue"));
    }
}
