// Stand-in for Unity's UnityEngine.Application (an Android player): platform, paths, OpenURL and
// Quit (logged; Quit does not end the process), logMessageReceived. identifier and installerName
// are empty: no store build is being run.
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
        LinuxEditor = 16,
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6,
        Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13,
        French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21,
        Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string s_PersistentDataPath;
        internal static string s_DataPath;

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        // The device's language.
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        // Empty: no store build is being run.
        public static string identifier { get { return ""; } }
        public static string installerName { get { return ""; } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        // This machine reaches the server stand-in over the local network.
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    // Unlike Unity, whose player gives a fixed per-app folder, this path comes
                    // from the UNITY_PERSISTENT_DATA_PATH variable or else a folder under the
                    // system temp path, and the getter creates the folder on each read.
                    s_PersistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "unity-persistent");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        internal static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = path;
            PlayerPrefs.Reload();
        }

        // The player's data folder (the editor's Assets folder): env UNITY_DATA_PATH (or
        // EngineLoop.DataPath), else the folder the Resources folder sits in.
        public static string dataPath
        {
            get
            {
                if (s_DataPath == null) s_DataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? "";
                if (s_DataPath.Length > 0) return s_DataPath;
                string r = ResourcesStore.RootPath;
                return r != null ? Path.GetDirectoryName(Path.GetFullPath(r).TrimEnd(Path.DirectorySeparatorChar)) : AppContext.BaseDirectory;
            }
        }

        public static void OpenURL(string url)
        {
            // Unity hands the address to the system to open; here it only goes to the log.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit()");
        }

        // No advertising id on this machine: not supported, no callback.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback h = logMessageReceived;
            if (h == null) return;
            foreach (LogCallback d in h.GetInvocationList())
            {
                try { d(condition, stackTrace, type); }
                catch (Exception e) { Console.WriteLine("[Exception] in logMessageReceived: " + e.Message); }
            }
        }

        internal static void ResetState()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
