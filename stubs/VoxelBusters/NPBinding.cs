// Stand-in for VoxelBusters NativePlugins' NPBinding (the device plugin is not here): the entry to the
// plain notification, billing and utility stand-ins; EngineHost.Reset gives a fresh notification service.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class NPBinding
    {
        static NotificationService notificationService = new NotificationService();
        static readonly Billing billing = new Billing();
        static readonly Utility utility = new Utility();

        static NPBinding()
        {
            EngineHost.Resetting += () => notificationService = new NotificationService();
        }

        public static NotificationService NotificationService { get { return notificationService; } }

        public static Billing Billing { get { return billing; } }

        public static Utility Utility { get { return utility; } }
    }
}
