// Stand-in for VoxelBusters NativePlugins' NotificationService (the device is not here): keeps the
// local notifications scheduled until they are cancelled, and answers a remote registration with this
// device's token through DidFinishRegisterForRemoteNotificationEvent; each scheduled notification is
// logged with its fire time and text, as the device would show it; nothing is delivered, so the launch
// and receive events are never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

    public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);

    [Flags]
    public enum NotificationType
    {
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public class NotificationService
    {
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;
        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;

        /// <summary>The local notifications scheduled and not cancelled, in order (tests read them).</summary>
        public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();

        /// <summary>This device's remote notification token, made at its first registration.</summary>
        public string DeviceToken { get; private set; }

        static NotificationService()
        {
            EngineHost.Resetting += () => DidFinishRegisterForRemoteNotificationEvent = null;
        }

        /// <summary>The user allows the kinds asked for; there is no prompt here.</summary>
        public void RegisterNotificationTypes(NotificationType _notificationTypes)
        {
        }

        public void RegisterForRemoteNotifications()
        {
            if (DeviceToken == null)
                DeviceToken = Guid.NewGuid().ToString("N");
            if (DidFinishRegisterForRemoteNotificationEvent != null)
                DidFinishRegisterForRemoteNotificationEvent(DeviceToken, null);
        }

        public void ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            ScheduledNotifications.Add(_notification);
            Debug.Log("Notification at " + _notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss") + ": " + _notification.AlertBody);
        }

        public void CancelAllLocalNotification()
        {
            ScheduledNotifications.Clear();
        }

        /// <summary>Clears the delivered notifications from the tray; nothing is delivered here, so the
        /// tray is always empty.</summary>
        public void ClearNotifications()
        {
        }
    }
}
