/*
 * Routes log messages to Unity's console; errors carry a tag before the message.
 */
using UnityEngine;

public static class DebugSystem
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string tag, string message)
    {
        Debug.LogError(tag + ": " + message);
    }
}
