// Stand-in for UnityEngine (plain stand-in of the engine): Debug. Messages go to the console;
// warnings and errors carry a prefix. Drawing calls are editor-only and do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return EngineHost.IsDebugBuild; } }

        private static void Write(string prefix, object message)
        {
            Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("[Warning] ", message); }
        public static void LogError(object message) { Write("[Error] ", message); }
        public static void LogException(Exception exception) { Write("[Exception] ", exception); }
        public static void LogErrorFormat(string format, params object[] args) { Write("[Error] ", string.Format(format, args)); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
