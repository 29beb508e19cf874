using UnityEngine;

/// <summary>
/// The game's log: it reaches Debug only while AppConst.isCanLog is on.
/// </summary>
public class XDebug
{
    public static void Log(object message)
    {
        if (AppConst.isCanLog)
            Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        if (AppConst.isCanLog)
            Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        if (AppConst.isCanLog)
            Debug.LogError(message);
    }
}
