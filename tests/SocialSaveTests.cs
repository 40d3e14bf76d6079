using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Push reminders, the social sticker's share and the autosave, each played through the start (the
/// example). Where the game reads the clock (the reminders' fire times), the test bounds what it
/// computes by the clock read before and after the game.
/// </summary>
public class SocialSaveTests
{
    static readonly string[] ComebackTexts =
    {
        "Your dog misses you. Come back and dig!", "There is still treasure underground. Come back and find it!",
    };

    [Fact]
    public void APauseSchedulesTheComebackRemindersWithTheirTextsAndDays()
    {
        string save = StartTests.NewSave();
        DateTime before = DateTime.Now.AddSeconds(-1);
        // A quit goes to the background first: that pause schedules the reminders.
        string log = StartTests.Play(save, "wait 1\nquit\n");
        DateTime after = DateTime.Now;

        var scheduled = Regex.Matches(log, @"Notification at (\S+ \S+): (.*)")
            .Select(m => new { at = DateTime.ParseExact(m.Groups[1].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), text = m.Groups[2].Value.Trim() })
            .ToList();
        var comebacks = scheduled.Where(n => ComebackTexts.Contains(n.text)).OrderBy(n => n.at).ToList();
        Assert.Equal(3, comebacks.Count);
        int[] days = { 1, 3, 7 };
        for (int i = 0; i < days.Length; i++)
            // A time between 23:00 and 09:00 moves on to 09:00: at most 10 hours later.
            Assert.InRange(comebacks[i].at, before.AddDays(days[i]), after.AddDays(days[i]).AddHours(10));
        // The evening one: the next 21:00 (the code drops the fraction of a second).
        var evening = scheduled.Single(n => n.text == "The ground is full of treasure tonight. Come and dig!");
        Assert.InRange(evening.at, before, after.AddDays(1));
        Assert.InRange((evening.at - evening.at.Date.AddHours(21)).TotalSeconds, -1, 0);
    }

    [Fact]
    public void TheStickersShareGivesTheShareWearAndTheFbshareProgress()
    {
        string save = StartTests.NewSave();
        // A second start (the first shows no prompt) with the intro comic over.
        File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"comics_1\":\"i:1\",\"GameRun\":\"i:0\"}");
        string log = StartTests.Play(save, "wait 7\ntap SocialSticker\nwait 1\ntap SocialShare\nwait 1\nquit\n");

        Assert.DoesNotContain("> nothing named", log);
        // The shop was never opened: closing it after the share throws nothing.
        Assert.DoesNotContain("Exception", log);
        Assert.Equal("6f1c2a0e-0106-4000-8000-000000000106", StartTests.Read(save, "SELECT StringValue FROM DBParametrData WHERE ParamID = 5000"));
        Assert.Equal(1.0, Convert.ToDouble(StartTests.Read(save, "SELECT Progress FROM DBAchievementData WHERE AchievementGuid = 'achievement-FBSHARE'")));
    }

    [Fact]
    public void ADogThatDigsAndWaits10sWithoutPausingHasTheDugBlockInTheSave()
    {
        string save = StartTests.NewSave();
        object filled = ReadWhileRunning(save, "wait 1\nswipe down\nwait 11\n",
            "SELECT COUNT(*) FROM DBDataUBlock WHERE PositionX = 25 AND PositionY = 0 AND BlockType = 1");

        Assert.Equal(0L, Convert.ToInt64(filled));
    }

    // Plays the lines, then reads the save while the game waits for the next line (before any pause):
    // a line it does not know makes it print the lines' help once those before are played.
    static object ReadWhileRunning(string save, string lines, string sql)
    {
        using (Process game = StartTests.Start(save))
        {
            var error = game.StandardError.ReadToEndAsync();
            game.StandardInput.Write(lines + "help\n");
            game.StandardInput.Flush();
            string line;
            while ((line = game.StandardOutput.ReadLine()) != null && !line.StartsWith("> lines"))
            {
            }
            Assert.NotNull(line);
            object value = StartTests.Read(save, sql);
            game.StandardInput.Close();
            game.StandardOutput.ReadToEnd();
            Assert.True(game.WaitForExit(300000), "the game did not end");
            return value;
        }
    }
}
