/*
 * Checks that PushNotifyController schedules the sleep reminder through NPBinding's notification
 * service, with the localized text and a fire time at least the given number of seconds after now.
 */
using System;
using System.IO;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void ASleepReminderIsScheduledWithItsTextAfterTheSleepTime()
    {
        EngineHost.Reset();
        PushNotifyController.instance = null;
        Application.dataPath = LocalizationTests.DataFolder();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "services-test-" + Guid.NewGuid());
        Directory.CreateDirectory(Application.persistentDataPath);
        EngineHost.LoadScene(() => new GameObject("Push").AddComponent<PushNotifyController>());
        DateTime start = DateTime.Now;

        // 3 * 3600 seconds is three hours, matched by the AddHours(3) lower bound taken from a
        // time read before the call.
        PushNotifyController.instance.SendSleepPush(3 * 3600);

        CrossPlatformNotification reminder = Assert.Single(NPBinding.NotificationService.ScheduledNotifications);
        Assert.Equal("Your dog has had a good sleep and is ready to dig again!", reminder.AlertBody);
        Assert.True(reminder.FireDate >= start.AddHours(3));
    }
}
