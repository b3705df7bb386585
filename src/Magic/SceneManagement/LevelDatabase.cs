using System;
using System.Collections.Generic;

namespace Magic.SceneManagement
{
    /// <summary>
    /// The levels the game knows: the worlds and the scene that holds the tools between levels.
    /// </summary>
    public static class LevelDatabase
    {
        [Serializable]
        public class AssetEntry
        {
            public string Guid = "";
        }

        [Serializable]
        public class Entry : AssetEntry
        {
            public string Name = "";
        }

        public class SceneEntry
        {
            public string Path = "";
        }

        public static readonly List<Entry> Worlds = new List<Entry>();

        public static SceneEntry ToolScene = new SceneEntry { Path = "Tool" };

        public static Entry[] GetWorlds()
        {
            return Worlds.ToArray();
        }
    }
}
