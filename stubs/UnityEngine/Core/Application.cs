// Stand-in for the game engine: application state; Quit asks the host's loop to stop.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameData");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The folder for saves; the host may set it. It is made when first read.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last url that the game asked to open (nothing is opened).</summary>
        public static string LastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        internal static void Reset()
        {
            LastOpenedURL = null;
            targetFrameRate = -1;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
