// Stand-in for UnityEngine: Application, SystemInfo, UnityEngine.Device forwarders, platform enums, SleepTimeout. Not the real library.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27,
        tvOS = 31, Switch = 32, Stadia = 34, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38, LinuxServer = 42, WindowsServer = 43, OSXServer = 44,
    }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
        Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown, Hindi,
    }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public enum ApplicationSandboxType { Unknown, NotSandboxed, Sandboxed, SandboxBroken }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public sealed class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void LowMemoryCallback();

        // Unity's read-only values are settable here (stand-in) so the Host and tests can pick them.
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "LORNEREX";
        public static string companyName { get; set; } = "BRAMENEX";
        public static string identifier { get; set; } = "com.bramenex.lornerex";
        /// <summary>
        /// Always this fixed text. Unity instead reports the engine version that built the player.
        /// </summary>
        public static string unityVersion => "2022.3.0f1-standin";
        public static string buildGUID { get; set; } = "00000000000000000000000000000000";
        public static string cloudProjectId => "";
        /// <summary>
        /// Only picks among the Windows, macOS and Linux players, from the host OS. A Unity player
        /// reports the platform it was built for.
        /// </summary>
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        /// <summary>
        /// Stays false even when platform is set to a console value, while Unity's is true on
        /// console players.
        /// </summary>
        public static bool isConsolePlatform => false;
        /// <summary>
        /// Starts true, whereas in Unity it is true only when the player was launched in batch
        /// mode.
        /// </summary>
        public static bool isBatchMode { get; set; } = true;
        public static bool isFocused { get; set; } = true;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static bool runInBackground { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static ApplicationInstallMode installMode { get; set; } = ApplicationInstallMode.DeveloperBuild;
        public static ApplicationSandboxType sandboxType => ApplicationSandboxType.NotSandboxed;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string absoluteURL { get; set; } = "";

        /// <summary>
        /// The folder of the running executable, without a trailing separator. A Unity Windows or
        /// Linux player gives its &lt;executable&gt;_Data folder instead, and a macOS player the
        /// bundle's Contents folder.
        /// </summary>
        public static string dataPath => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                // Taken from the GAME_PERSISTENT_DATA environment variable, or else a folder under
                // the system temp directory, and the directory is created on every read. Unity
                // instead uses a per-user platform folder.
                var env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
                var p = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin", companyName, productName) : env;
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), "unity-standin-cache", productName); Directory.CreateDirectory(p); return p; } }
        /// <summary>
        /// Always empty, while a Unity desktop player returns the path of its log file.
        /// </summary>
        public static string consoleLogPath => "";

        public static event Action<string> deepLinkActivated;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action unloading;
        public static event Action<bool> focusChanged;
        public static event LowMemoryCallback lowMemory;
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        // Stand-in: the last URL given to OpenURL (nothing is opened) and every quit request.
        public static string LastOpenedURL { get; private set; }
        public static bool IsQuitRequested { get; private set; }
        public static int QuitExitCode { get; private set; }
        public static event Action<int> QuitRequested;

        public static void OpenURL(string url) { LastOpenedURL = url; }
        public static void Quit() => Quit(0);
        /// <summary>
        /// Does not end the process. Once every wantsToQuit handler agrees, it runs the quit steps
        /// below and raises QuitRequested with the code, whereas Unity's player shuts down.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            IsQuitRequested = true;
            QuitExitCode = exitCode;
            Lifecycle.BroadcastApplicationMessage(m => m.OnApplicationQuit);
            try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            // As the player does on quit: every object of the loaded scenes and DontDestroyOnLoad is destroyed (OnDisable, OnDestroy).
            foreach (var go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && !go.IsAsset && go.transform.parent == null) Lifecycle.DestroyNow(go);
            PlayerPrefs.Save();
            QuitRequested?.Invoke(exitCode);
        }
        // Stand-in: what the OS does when the app is opened through a link.
        public static void ActivateDeepLink(string url) { absoluteURL = url; deepLinkActivated?.Invoke(url); }
        /// <summary>
        /// Decided by SceneManager.HasSceneBuilder rather than by the scene list of a build as in
        /// Unity.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.HasSceneBuilder(levelName);
        /// <summary>
        /// True for any mode, where Unity reports whether the user granted that permission.
        /// </summary>
        public static bool HasUserAuthorization(int mode) => true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
        /// <summary>
        /// Has no Unity counterpart. It clears only the quit state, the URLs and the event
        /// handlers, so version, platform and the other settable values keep what was last set.
        /// </summary>
        internal static void ResetStandIn()
        {
            IsQuitRequested = false; QuitExitCode = 0; LastOpenedURL = null; absoluteURL = "";
            deepLinkActivated = null; quitting = null; wantsToQuit = null; unloading = null; focusChanged = null; lowMemory = null;
            QuitRequested = null; logMessageReceived = null; logMessageReceivedThreaded = null;
        }
    }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        static string s_Id;
        // Stable per machine and user: a hash of the machine and user names (settable for tests).
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    var bytes = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_Id = Convert.ToHexString(bytes).ToLowerInvariant();
                }
                return s_Id;
            }
            set => s_Id = value;
        }
        public static string deviceModel { get; set; } = "StandIn PC";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
            : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        /// <summary>
        /// Whole MiB of the .NET GC's TotalAvailableMemoryBytes (17179869184 / 1048576 = 16384),
        /// which can be a container or process limit rather than the physical RAM Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static float batteryLevel => -1f;
        public static bool supportsVibration => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
    }
}

namespace UnityEngine.Device
{
    public static class Application
    {
        public static RuntimePlatform platform => UnityEngine.Application.platform;
        public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
        public static void Quit() => UnityEngine.Application.Quit();
        public static string version => UnityEngine.Application.version;
        public static string identifier => UnityEngine.Application.identifier;
        public static string productName => UnityEngine.Application.productName;
        public static string companyName => UnityEngine.Application.companyName;
        public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
        public static string streamingAssetsPath => UnityEngine.Application.streamingAssetsPath;
        public static string dataPath => UnityEngine.Application.dataPath;
        public static bool isEditor => UnityEngine.Application.isEditor;
        public static bool isMobilePlatform => UnityEngine.Application.isMobilePlatform;
        public static bool isBatchMode => UnityEngine.Application.isBatchMode;
        public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
        public static NetworkReachability internetReachability => UnityEngine.Application.internetReachability;
        public static int targetFrameRate { get => UnityEngine.Application.targetFrameRate; set => UnityEngine.Application.targetFrameRate = value; }
    }
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => UnityEngine.SystemInfo.deviceUniqueIdentifier;
        public static string deviceModel => UnityEngine.SystemInfo.deviceModel;
        public static string deviceName => UnityEngine.SystemInfo.deviceName;
        public static DeviceType deviceType => UnityEngine.SystemInfo.deviceType;
        public static string operatingSystem => UnityEngine.SystemInfo.operatingSystem;
        public static int systemMemorySize => UnityEngine.SystemInfo.systemMemorySize;
        public static int processorCount => UnityEngine.SystemInfo.processorCount;
    }
}
