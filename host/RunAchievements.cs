using Magic.Gameplay.GameRunEvents;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The plainest achievement list (the game ships it as an asset): one achievement met by the
    /// run-start event of a run not in easy mode. Registered where the engine keeps assets, before
    /// anything reads the list.
    /// </summary>
    public static class RunAchievements
    {
        public const string StartRun = "START_RUN";
        public const string StartRunSteamId = "ACH_START_RUN";

        public static void Register()
        {
            if (Resources.Load<AchievementList>(nameof(AchievementList)) != null)
            {
                return;
            }
            DA_StartRunGameRunEventFilterData notEasy = ScriptableObject.CreateInstance<DA_StartRunGameRunEventFilterData>();
            notEasy.checkEasyMode = true;
            GameRunEventAchievement achievement = ScriptableObject.CreateInstance<GameRunEventAchievement>();
            achievement.name = StartRun;
            achievement.eventName = nameof(DA_StartRunGameRunEvent);
            achievement.eventFilters.Add(notEasy);

            AchievementList list = ScriptableObject.CreateInstance<AchievementList>();
            list.name = nameof(AchievementList);
            AchievementData data = new AchievementData { uniqueName = StartRun, achievement = achievement };
            data.idPerPlatform.steamID = StartRunSteamId;
            list.achievements.Add(data);
            Resources.Register(nameof(AchievementList), list);
        }
    }
}
