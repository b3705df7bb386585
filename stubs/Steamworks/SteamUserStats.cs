// Stand-in for Facepunch.Steamworks: the app's achievements in memory; the host gives their ids, unlocks are kept and read back.
using System.Collections.Generic;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly List<string> ids = new List<string>();
        private static readonly HashSet<string> unlocked = new HashSet<string>();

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

        /// <summary>No ids given and nothing unlocked, as the stand-in starts.</summary>
        internal static void Reset()
        {
            ids.Clear();
            unlocked.Clear();
        }

        public static bool ResetAll(bool includeAchievements)
        {
            if (includeAchievements)
            {
                unlocked.Clear();
            }
            return SteamClient.IsValid;
        }

        public static bool StoreStats()
        {
            return SteamClient.IsValid;
        }

        internal static bool GetAchievementState(string id)
        {
            return unlocked.Contains(id);
        }

        /// <summary>Needs a started client and an id of the app.</summary>
        internal static bool SetAchievementState(string id, bool state)
        {
            if (!SteamClient.IsValid || !ids.Contains(id))
            {
                return false;
            }
            if (state)
            {
                unlocked.Add(id);
            }
            else
            {
                unlocked.Remove(id);
            }
            return true;
        }
    }
}
