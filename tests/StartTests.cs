using System;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the start, each game in its own process (the example, as the README runs it), with
/// its typed lines; the result is read back from the save. The other job tests play through Play too.
/// </summary>
public class StartTests
{
    // The example on the save folder, reading its typed lines from the test.
    internal static Process Start(string save)
    {
        string example = Path.Combine(AppContext.BaseDirectory, "example.dll");
        return Process.Start(new ProcessStartInfo("dotnet", "\"" + example + "\" \"" + save + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        });
    }

    internal static string Play(string save, string lines)
    {
        using (Process game = Start(save))
        {
            game.StandardInput.Write(lines);
            game.StandardInput.Close();
            var error = game.StandardError.ReadToEndAsync();
            string log = game.StandardOutput.ReadToEnd();
            Assert.True(game.WaitForExit(300000), "the game did not end");
            return log + error.Result;
        }
    }

    // One statement on the save, with @v bound to value where the statement names it.
    static T Sql<T>(string save, string sql, string value, Func<SqliteCommand, T> run)
    {
        using (SqliteConnection db = new SqliteConnection("URI=file:" + Path.Combine(save, "DB.s3db")))
        {
            db.Open();
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = sql;
                if (value != null)
                    cmd.Parameters.AddWithValue("@v", value);
                return run(cmd);
            }
        }
    }

    internal static object Read(string save, string sql, string value = null)
    {
        return Sql(save, sql, value, cmd => cmd.ExecuteScalar());
    }

    internal static long Count(string save, string table)
    {
        return Convert.ToInt64(Read(save, "SELECT COUNT(*) FROM " + table));
    }

    // Changes the save before a resume, to set a situation up; the count of rows changed.
    internal static int Write(string save, string sql, string value = null)
    {
        return Sql(save, sql, value, cmd => cmd.ExecuteNonQuery());
    }

    // A new game whose intro comic is over (while it runs the needs stand still), played with the lines.
    internal static string NewGame(string lines = "quit\n")
    {
        string save = NewSave();
        File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"comics_1\":\"i:1\"}");
        Play(save, lines);
        return save;
    }

    // A parameter of the save (its FloatValue, or the column named).
    internal static double Param(string save, int id, string column = "FloatValue")
    {
        return Convert.ToDouble(Read(save, "SELECT " + column + " FROM DBParametrData WHERE ParamID = " + id));
    }

    internal static string NewSave()
    {
        string save = Path.Combine(Path.GetTempPath(), "digdog-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(save);
        return save;
    }

    [Fact]
    public void NewGameGeneratesAndSavesTheMap()
    {
        string save = NewSave();
        string log = Play(save, "wait 1\nquit\n");

        Assert.Contains("> loaded", log);
        Assert.Equal(52L * 90, Count(save, "DBDataUBlock"));
        foreach (int fossil in new[] { 1600, 1700, 1800, 900, 1000 })
            Assert.Equal(1L, Count(save, "DBParametrData WHERE ParamID = " + fossil));
        // The scene's 18 layers: 4 + 2 stones, 3 bones, a gold coin, a crystal and a box each, a roll
        // ball every third, a portal part on three, a scroll on one, a cell enemy and a shell enemy below
        // the third, the key and the chest on the third (a line enemy over it); a collection find in each
        // of the first six.
        Assert.True(Count(save, "DBDataStone") >= 18 * 6);
        Assert.Equal(18L * 5 + 6 + 3 + 1 + 6, Count(save, "DBDataItem"));
        Assert.Equal(1L, Count(save, "DBDataKey"));
        Assert.Equal(18L + 1, Count(save, "DBDataBox"));
        Assert.Equal(15L * 2 + 1, Count(save, "DBDataEnemy"));
        Assert.Equal(25.0, Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 900")), 2);
        Assert.InRange(Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000")), 0.5, 1.5);
    }

    [Fact]
    public void ResumedGameKeepsTheDugBlockTheDogAndTheMoney()
    {
        string save = NewSave();
        Play(save, "wait 1\nswipe down\nwait 1\nquit\n");
        Assert.Equal(0L, Count(save, "DBDataUBlock WHERE PositionX = 25 AND PositionY = 0 AND BlockType = 1"));
        object dogY = Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000");
        Assert.True(Convert.ToDouble(dogY) < 0.5, "the dog went down into the dug cell");
        // A saved achievement that the game no longer has is passed over.
        Write(save, "INSERT INTO DBAchievementData (Level, AchievementGuid, CurrentStageIndex, Progress, Status) VALUES (0, 'achievement-GONE', 0, 0, 0)");

        string log = Play(save, "wait 1\nswipe right\nwait 1\nquit\n");

        Assert.DoesNotContain("SAVE FULL MAP", log);
        Assert.DoesNotContain("Exception", log);
        Assert.True(Convert.ToDouble(Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 900")) > 26, "the resumed game runs: the dog dug to the right");
        Assert.Equal(52L * 90, Count(save, "DBDataUBlock"));
        Assert.Equal(0L, Count(save, "DBDataUBlock WHERE PositionX = 25 AND PositionY = 0 AND BlockType = 1"));
        Assert.Equal(dogY, Read(save, "SELECT FloatValue FROM DBParametrData WHERE ParamID = 1000"));
        Assert.Equal(500L, Convert.ToInt64(Read(save, "SELECT IntValue FROM DBParametrData WHERE ParamID = 200")));
    }

    [Fact]
    public void SixTapsEndTheIntroComicAndASecondStartSkipsIt()
    {
        string save = NewSave();
        string tap = "tap Comics1(Clone)\nwait 2\n";
        string log = Play(save, "wait 1\n" + tap + tap + tap + tap + tap + tap + tap + "quit\n");

        Assert.Contains("> nothing named Comics1(Clone)", log);
        Assert.Contains("\"comics_1\":\"i:1\"", File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
        Assert.Contains("> nothing named Comics1(Clone)", Play(save, "wait 1\ntap Comics1(Clone)\nquit\n"));
    }

    [Fact]
    public void AGameResumedInTheAirShowsThePauseThatADragClosesAndTheDogFallsToTheShaftsBottom()
    {
        string save = NewSave();
        Play(save, "wait 1\nswipe down\nwait 1\nswipe down\nwait 1\nquit\n");
        // The dog saved in the air in the shaft of 8 cells it dug, with nothing under it.
        Assert.Equal(1, Write(save, "UPDATE DBParametrData SET FloatValue = -2.36 WHERE ParamID = 1000"));

        string log = Play(save, "wait 1\ndrag PauseArea Dog\nwait 3\nquit\n");

        Assert.DoesNotContain("> nothing to drag", log);
        Assert.DoesNotContain("Exception", log);
        // Time runs: the dog falls to the bottom (no side cell dug in the air, no sinking through the
        // blocks below) for the fall's damage (35), and stops there once the finger is lifted.
        Assert.InRange(Param(save, 1000), -7.2, -7.0);
        Assert.InRange(Param(save, 900), 24.9, 25.1);
        Assert.Equal(0L, Count(save, "DBDataUBlock WHERE BlockType = 0 AND PositionX BETWEEN 23 AND 27 AND PositionX <> 25 AND PositionY > -9"));
        Assert.InRange(Param(save, 800), 60, 70);
    }

    [Fact]
    public void ASaveWithoutTablesGetsThemAndStartsNew()
    {
        string save = NewSave();
        Write(save, "CREATE TABLE Notes (Text TEXT)");

        string log = Play(save, "quit\n");

        Assert.Contains("> loaded", log);
        Assert.Equal(52L * 90, Count(save, "DBDataUBlock"));
    }

    [Fact]
    public void ASecondLoadOfTheSceneCachesTheMapsSpritesAgain()
    {
        EngineHost.Reset();
        MapController map = null;
        EngineHost.LoadScene(() =>
        {
            map = new GameObject("MapController").AddComponent<MapController>();
            map.AllSprites = new Sprite[0];
        }, "EditorScene");
        Sprite first = new Sprite { name = "d_cache_test" }, second = new Sprite { name = "d_cache_test" };

        map.CachSprites(new[] { first });
        map.CachSprites(new[] { second });

        Assert.Same(second, MapController.GetCachedSprite("d_cache_test"));
    }
}
