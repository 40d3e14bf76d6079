// Stand-in for the Unity engine's Application (the engine is not here): the host sets the folders,
// the version and the scene name; the settings the game makes are kept as given.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder of the game's bundled data (set by the host).</summary>
        public static string dataPath { get; set; }

        static string savePath;

        /// <summary>The save folder (set by the host); it exists, as on a device.</summary>
        public static string persistentDataPath
        {
            get { return savePath; }
            set
            {
                savePath = value;
                Directory.CreateDirectory(value);
            }
        }

        /// <summary>The bundle version (set by the host).</summary>
        public static string version { get; set; }

        /// <summary>The name of the loaded scene (EngineHost.LoadScene sets it).</summary>
        public static string loadedLevelName { get; internal set; }

        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }

        static Application()
        {
            Reset();
        }

        internal static void Reset()
        {
            dataPath = Path.GetFullPath("Data");
            persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-stand-in-" + System.Environment.ProcessId);
            version = "1.0";
            loadedLevelName = "";
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
