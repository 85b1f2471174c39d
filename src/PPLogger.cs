using UnityEngine;

/// <summary>
/// PPLOGGER wrappers the Unity log calls.
/// </summary>
public class PPLogger
{
    public static void d(object message)
    {
        Debug.Log(message);
    }

    public static void e(object message) 
    {
        Debug.LogError(message);
    }

    public static void w(object message)
    {
        Debug.LogWarning(message);
    }
}
