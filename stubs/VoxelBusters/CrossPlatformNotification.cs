// Stand-in for VoxelBusters NativePlugins' CrossPlatformNotification (the device is not here): a local
// notification's content, fire date and platform options, held as set.
using System;
using System.Collections;

namespace VoxelBusters.NativePlugins
{
    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public string SoundName { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }
}
