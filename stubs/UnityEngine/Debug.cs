// Stand-in for the Unity engine's Debug, LogType and Gizmos (the engine is not here): logs go to the
// console (stdout), one line per message, warnings and errors marked; debug lines draw nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    /// <summary>Editor gizmos: nothing is drawn in the stand-in.</summary>
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class Debug
    {
        /// <summary>The stand-in runs as a release build.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>Editor gizmo lines: nothing is drawn in the stand-in.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        /// <summary>Editor gizmo rays: nothing is drawn in the stand-in.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
        }
    }
}
