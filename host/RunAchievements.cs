using System.Collections.Generic;
using Magic.Gameplay.GameRun;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay.GameRunEvents.Actions;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The plainest data of the run's scoring (the game ships it as assets): the achievement list
    /// (a run started out of easy mode, the boss beaten, a run cleared fast), the run manager's
    /// end-of-run challenges and reward gauges, the general statistics, and
    /// the actions that the boss's defeat runs.
    /// </summary>
    public static class RunAchievements
    {
        public const string StartRun = "START_RUN";
        public const string BeatBoss = "BEAT_BOSS";
        public const string QuickClear = "QUICK_CLEAR";
        public const float QuickClearSeconds = 10f;
        public const string BossesStat = "Bosses";
        public const string BossFightsStat = "BossFights";

        public static void Register()
        {
            if (Resources.Load<AchievementList>(nameof(AchievementList)) != null)
            {
                return;
            }
            DA_StartRunGameRunEventFilterData notEasy = ScriptableObject.CreateInstance<DA_StartRunGameRunEventFilterData>();
            notEasy.checkEasyMode = true;
            DA_ClearRunGameRunEventFilterData fast = ScriptableObject.CreateInstance<DA_ClearRunGameRunEventFilterData>();
            fast.timerRunCheck.checks.Add(new FloatValueCheck { wantedCount = QuickClearSeconds, checkType = FloatValueCheck.ECheckType.INFERIOR });

            AchievementList list = ScriptableObject.CreateInstance<AchievementList>();
            list.name = nameof(AchievementList);
            list.achievements.Add(Achievement(StartRun, nameof(DA_StartRunGameRunEvent), notEasy));
            list.achievements.Add(Achievement(BeatBoss, nameof(DA_ClearRunGameRunEvent), null));
            list.achievements.Add(Achievement(QuickClear, nameof(DA_ClearRunGameRunEvent), fast));
            Resources.Register(nameof(AchievementList), list);
        }

        private static AchievementData Achievement(string name, string eventName, GameRunEventFilterData filter)
        {
            GameRunEventAchievement achievement = ScriptableObject.CreateInstance<GameRunEventAchievement>();
            achievement.name = name;
            achievement.eventName = eventName;
            if (filter != null)
            {
                achievement.eventFilters.Add(filter);
            }
            AchievementData data = new AchievementData { uniqueName = name, achievement = achievement };
            data.idPerPlatform.steamID = "ACH_" + name;
            return data;
        }

        /// <summary>The boss's defeat: its achievement, and the run's clearing event that the achievements and statistics read.</summary>
        public static GameAction[] BossBeatenActions()
        {
            UnlockAchievementGameAction unlock = ScriptableObject.CreateInstance<UnlockAchievementGameAction>();
            unlock.achName = BeatBoss;
            SendGameRunEventAction clear = ScriptableObject.CreateInstance<SendGameRunEventAction>();
            clear.creator = ScriptableObject.CreateInstance<DA_ClearRunGameRunEventCreator>();
            return new GameAction[] { unlock, clear };
        }

        /// <summary>
        /// The run manager's end-of-run data: a challenge of 250 points at the first difficulty and
        /// one of curses that gives none; the rest room's challenge; gauges of 100, 200 and 10 points.
        /// </summary>
        public static DA_GameRunManagerData EndOfRunData()
        {
            DA_GameRunManagerData data = ScriptableObject.CreateInstance<DA_GameRunManagerData>();
            DifficultyCheckEndOfGameRunChallengeData difficulty = ScriptableObject.CreateInstance<DifficultyCheckEndOfGameRunChallengeData>();
            difficulty.difficultyPoints.Add(new DifficultyCheckEndOfGameRunChallengeData.DifficultyPoints { givenPoints = 250, challengeLocName = ContractsData.Term("Challenge/Difficulty", "Difficulty"), challengeLocDesc = ContractsData.Term("Challenge/Difficulty_Desc", "A run at this difficulty") });
            data.endOfRunChallenges.Add(difficulty);
            data.endOfRunChallenges.Add(ScriptableObject.CreateInstance<CurseCheckEndOfGameRunChallengeData>());
            data.breakroomChallenges.Add(RestRoomChallenges.Collector());
            data.EndRunRewardGauges.Add(Gauge(100, 40));
            data.EndRunRewardGauges.Add(Gauge(200, 70));
            data.EndRunRewardGauges.Add(Gauge(10, 5));
            return data;
        }

        private static GameRunManagerData.RewardGauge Gauge(int required, int gold)
        {
            GameRunManagerData.RewardGauge gauge = new GameRunManagerData.RewardGauge { RequiredPoints = required };
            gauge.Rewards.Add(new GameRunManagerData.CollectibleReward { CollectibleType = CollectibleType.GOLD, CollectibleNumber = gold });
            return gauge;
        }

        /// <summary>The statistics counted across runs: boss fights started (the run's generic events) and bosses beaten.</summary>
        public static List<SavedStatisticsManagerData.GeneralStatisticData> GeneralStatistics()
        {
            return new List<SavedStatisticsManagerData.GeneralStatisticData>
            {
                Statistic(BossFightsStat, nameof(GenericGameRunEvent)),
                Statistic(BossesStat, nameof(DA_ClearRunGameRunEvent)),
            };
        }

        private static SavedStatisticsManagerData.GeneralStatisticData Statistic(string name, string eventName)
        {
            return new SavedStatisticsManagerData.GeneralStatisticData { name = name, eventName = eventName, countType = SavedStatisticsManagerData.GeneralStatisticData.CountType.EventCount };
        }
    }
}
