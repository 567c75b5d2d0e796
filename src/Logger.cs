using UnityEngine;

/// <summary>
/// The game's log. It sits in the global namespace so that it wins over UnityEngine.Logger, and
/// writes through UnityEngine.Debug.
/// </summary>
public static class Logger
{
    /// <summary>
    /// Error goes to Debug.LogError, everything else to Debug.Log.
    /// </summary>
    public enum LogMessageType
    {
        Normal,
        Error
    }

    public static void Log(string msg, LogMessageType type = LogMessageType.Normal)
    {
        if (type == LogMessageType.Error)
        {
            Debug.LogError(msg);
        }
        else
        {
            Debug.Log(msg);
        }
    }

    public static void LogFormat(string format, params object[] args)
    {
        Debug.Log(Format(format, args));
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        Debug.LogWarning(Format(format, args));
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    /// <summary>
    /// With no arguments the text is written as it is, so a message built by concatenation may
    /// hold braces (JSON, exception text) without breaking string.Format.
    /// </summary>
    private static string Format(string format, object[] args)
    {
        if (args == null || args.Length == 0)
        {
            return format;
        }
        return string.Format(format, args);
    }
}
