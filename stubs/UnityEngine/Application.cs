// Stand-in for UnityEngine's Application, SystemInfo, Time, Debug and Resources (Unity engine, not available
// here). platform and persistentDataPath are host settings; Time is advanced by EngineHost.Frame.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        private static string s_PersistentDataPath;

        /// <summary>A host setting; defaults to the desktop player of this OS.</summary>
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        /// <summary>A host setting; defaults to a folder of the user's.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = s_PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-game");
                Directory.CreateDirectory(path);
                return path;
            }
            set => s_PersistentDataPath = value;
        }

        public static string dataPath => AppContext.BaseDirectory;

        public static bool isPlaying => true;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Resources
    {
        /// <summary>The asset the host registered under path (either slash separates folders), or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            EngineHost.s_Assets.TryGetValue(EngineHost.NormalizePath(path), out var asset);
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(typeof(T))) return prefab.GetComponent<T>();
            return asset as T;
        }
    }
}
