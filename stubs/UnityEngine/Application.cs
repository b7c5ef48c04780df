// Stand-in of the Unity engine: Application, Resources, Screen, QualitySettings.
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
        WebGLPlayer = 17
    }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub, whereas Unity gives true when the game runs inside the
        /// Editor.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Always true here, whereas Unity gives false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static RuntimePlatform platform
        {
            get { return EngineHost.Platform; }
        }

        // GAME_DATA_DIR chooses the folder; by default GameData in the current directory.
        private static string DataRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(root) ? Path.Combine(Directory.GetCurrentDirectory(), "GameData") : root;
            }
        }

        public static string dataPath
        {
            get { return DataRoot + "/Assets"; }
        }

        public static string persistentDataPath
        {
            get { return DataRoot + "/Persistent"; }
        }

        /// <summary>
        /// Here this only sets a flag on EngineHost, whereas Unity's Quit shuts the running player
        /// down.
        /// </summary>
        public static void Quit()
        {
            EngineHost.IsQuitRequested = true;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return EngineHost.FindResource(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return EngineHost.FindResource(path) as T;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        private static int widthValue = 1920;
        private static int heightValue = 1080;

        public static int width
        {
            get { return widthValue; }
        }

        public static int height
        {
            get { return heightValue; }
        }

        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            widthValue = width;
            heightValue = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            widthValue = 1920;
            heightValue = 1080;
            fullScreen = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
