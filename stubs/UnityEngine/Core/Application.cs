// Stand-in for UnityEngine (plain stand-in of the engine): Application, RuntimePlatform,
// SystemLanguage, Screen, SleepTimeout. Platform, language and the data folder are set by the
// host through EngineHost.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }

        public static bool isEditor
        {
            get
            {
                RuntimePlatform p = EngineHost.Platform;
                return p == RuntimePlatform.WindowsEditor || p == RuntimePlatform.OSXEditor || p == RuntimePlatform.LinuxEditor;
            }
        }

        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }

        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        /// <summary>The game's folder (where the executable and its Resources sit).</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        /// <summary>Recorded in EngineHost.QuitRequested; the host decides when to stop.</summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Here this is only a stored number, so setting it does not change whether the device dims
        /// or sleeps, as it does in Unity.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
