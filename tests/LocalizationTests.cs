/*
 * Loads the language file through LanguageController and checks that its LanguageManager returns
 * stored texts, one of them a format string. For a missing key it must return an empty string and
 * write the key to the console.
 */
using System;
using System.IO;
using SmartLocalization;
using UnityEngine;
using Xunit;

public class LocalizationTests
{
    // The repository's Data folder (Application.dataPath), found above the test's build folder.
    internal static string DataFolder()
    {
        // Walks up from the test's output folder until it finds a Data folder that holds the
        // language file; passing the root throws.
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "Data", LanguageManager.FileName))) return Path.Combine(dir.FullName, "Data");
        throw new DirectoryNotFoundException("Data/" + LanguageManager.FileName);
    }

    [Fact]
    public void TheLanguageControllersManagerAnswersTheSleepReminderFromTheLanguageFileAndNothingForAMissingKey()
    {
        EngineHost.Reset();
        Application.dataPath = DataFolder();
        EngineHost.LoadScene(() => new GameObject("Language").AddComponent<LanguageController>());

        LanguageManager manager = LanguageController.instance.languageManager;
        Assert.Equal("Your dog has had a good sleep and is ready to dig again!", manager.GetTextValue("Push.11"));
        Assert.Equal("Day 3 bonus", string.Format(manager.GetTextValue("UI.DailyBonus.Title"), 3));

        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured so the missing-key message can be checked, and it is restored
        // in finally so later tests keep the real console.
        Console.SetOut(log);
        try
        {
            Assert.Equal("", manager.GetTextValue("Push.99"));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Push.99", log.ToString());
    }
}
