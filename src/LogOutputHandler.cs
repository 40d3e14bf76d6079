using UnityEngine;

/// <summary>
/// Writes a message to the log at the level of its log type.
/// </summary>
public static class LogOutputHandler
{
    public static void HandleLog(string message, LogType type)
    {
        switch (type)
        {
            case LogType.Error:
            case LogType.Assert:
            case LogType.Exception:
                Debug.LogError(message);
                break;
            case LogType.Warning:
                Debug.LogWarning(message);
                break;
            default:
                Debug.Log(message);
                break;
        }
    }
}
