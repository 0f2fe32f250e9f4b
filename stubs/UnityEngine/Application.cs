// Stand-in for UnityEngine.Application (Unity engine): written for this project, not Unity's code.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>The player's facts and folders; the folders can be set by a host or a test
    /// (default: folders under the working directory).</summary>
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");

        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data");

        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data", "StreamingAssets");

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string version { get; set; } = "1.0";

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>No browser is opened: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[Application] OpenURL " + url);
        }

        /// <summary>Sets StandIn.QuitRequested; the host decides when to stop.</summary>
        public static void Quit()
        {
            StandIn.QuitRequested = true;
        }
    }
}
