// Stand-in for Unity's engine part UnityEngine.Application, Screen and QualitySettings (engine not available here),
// written for this project. The host sets the values Unity would read from the device and project settings.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly string defaultDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");

        public static string persistentDataPath { get; set; } = defaultDataPath;
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string identifier { get; set; } = "com.company.game";
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }

        // Set by Quit(); the host reads it and ends the program.
        public static bool QuitRequested { get; set; }
        /// <summary>
        /// Only sets QuitRequested here; Unity's built player exits.
        /// </summary>
        public static void Quit() => QuitRequested = true;
        public static void Quit(int exitCode) => QuitRequested = true;
        /// <summary>
        /// Only logs the URL; Unity has the system open it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        internal static void Reset() { QuitRequested = false; targetFrameRate = -1; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 160f;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        internal static void Reset() { width = 1920; height = 1080; dpi = 160f; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class QualitySettings
    {
        public static float lodBias { get; set; } = 1f;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static float shadowDistance { get; set; } = 150f;
        public static int vSyncCount { get; set; }
        static int level = 3;
        internal static void Reset() { lodBias = 1f; shadows = ShadowQuality.All; shadowDistance = 150f; level = 3; }
        public static int GetQualityLevel() => level;
        /// <summary>
        /// Only stores the index; Unity also applies that level's settings, such as lodBias and
        /// shadows. The applyExpensiveChanges flag of the overload below is ignored.
        /// </summary>
        public static void SetQualityLevel(int index) => level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }
}
