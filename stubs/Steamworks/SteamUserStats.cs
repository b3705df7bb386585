// Stand-in for Facepunch.Steamworks: the app's achievements; the host gives their ids, unlocks are kept in a file beside the game's data folder, as the store's server keeps them, and read back.
using System.Collections.Generic;
using System.IO;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly List<string> ids = new List<string>();

        /// <summary>The data folder's path with "-store" added, holding the unlocked ids, one a line.</summary>
        private static string UnlockedFile => Path.Combine(Path.TrimEndingDirectorySeparator(UnityEngine.Application.persistentDataPath ?? "") + "-store", "achievements.txt");

        public static IEnumerable<Achievement> Achievements
        {
            get
            {
                foreach (string id in ids.ToArray())
                {
                    yield return new Achievement(id);
                }
            }
        }

        /// <summary>The host gives the app's achievement ids, as Steam's app settings would.</summary>
        public static void RegisterAchievements(IEnumerable<string> achievementIds)
        {
            foreach (string id in achievementIds)
            {
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
        }

        /// <summary>No ids given, as the stand-in starts.</summary>
        internal static void Reset()
        {
            ids.Clear();
        }

        private static HashSet<string> Unlocked()
        {
            return File.Exists(UnlockedFile) ? new HashSet<string>(File.ReadAllLines(UnlockedFile)) : new HashSet<string>();
        }

        private static void Keep(HashSet<string> unlocked)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UnlockedFile));
            File.WriteAllLines(UnlockedFile, unlocked);
        }

        public static bool ResetAll(bool includeAchievements)
        {
            if (includeAchievements && File.Exists(UnlockedFile))
            {
                File.Delete(UnlockedFile);
            }
            return SteamClient.IsValid;
        }

        public static bool StoreStats()
        {
            return SteamClient.IsValid;
        }

        internal static bool GetAchievementState(string id)
        {
            return Unlocked().Contains(id);
        }

        /// <summary>Needs a started client and an id of the app.</summary>
        internal static bool SetAchievementState(string id, bool state)
        {
            if (!SteamClient.IsValid || !ids.Contains(id))
            {
                return false;
            }
            HashSet<string> unlocked = Unlocked();
            if (state)
            {
                unlocked.Add(id);
            }
            else
            {
                unlocked.Remove(id);
            }
            Keep(unlocked);
            return true;
        }
    }
}
