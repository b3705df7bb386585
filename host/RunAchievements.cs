using System.Collections.Generic;
using Magic.Gameplay.GameRun;
using Magic.Gameplay.GameRun.Challenges;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay.GameRunEvents.Actions;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The plainest data of the run's scoring (the game ships it as assets): the achievement list
    /// (a run started out of easy mode, the boss beaten, a run cleared fast), the run manager's
    /// end-of-run challenges and reward gauges, the general statistics, and
    /// the actions that the boss's defeat runs; and an achievement on each event that an action list
    /// of the start sends, with its filter.
    /// </summary>
    public static class RunAchievements
    {
        public const string StartRun = "START_RUN";
        public const string BeatBoss = "BEAT_BOSS";
        public const string QuickClear = "QUICK_CLEAR";
        public const float QuickClearSeconds = 600f;
        public const string BossesStat = "Bosses";
        public const string BossFightsStat = "BossFights";
        public const string BuyContract = "BUY_A_CONTRACT";
        public const string ReadQuinn = "READ_QUINN";
        public const string KillThanagers = "KILL_ALL_THANAGERS";
        /// <summary>The name that InteractWithAllNpcsAchievement unlocks, whatever its entry.</summary>
        public const string MeetStaff = "Se rapprocher du personnel";
        public const string Thanager = "Mini_Thanager";
        public const string ClearArena = "CLEAR_ARENA";

        private static ReadXPumpQuinnDialogsAchievement quinn;
        private static FinishSpecificQuestAchievement quest;
        private static ReadAllPatickTourGuideDialogsAchievement guide;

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
            Purchases(list.achievements);
            Talks(list.achievements);
            list.achievements.Add(Achievement(Create<KillAllThanagersAchievement>(KillThanagers, nameof(EnemyKilledGameRunEvent), null, a => a.nbrOfThanagersToKill = 1)));
            list.achievements.Add(Achievement(Create<MaxLevelAchievement>("MAX_LEVEL", nameof(LevelUpGameRunEvent), Filter<LevelUpGameRunEventFilterData>(f => f.level = 3), a => a.maxLevel = 3)));
            list.achievements.Add(Achievement(ClearArena, nameof(ClearArenaGameRunEvent), Filter<ClearArenaGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("COLLECT_PICKABLE", nameof(CollectPickableGameRunEvent), Filter<CollectPickableGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("DISCOVER_SECRET_ROOM", nameof(DiscoverSecretRoomGameRunEvent), Filter<DiscoverSecretRoomGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("EQUIP_WEAPON", nameof(EquipWeaponGameRunEvent), Filter<EquipWeaponGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("LEVEL_TRANSITION", nameof(LevelTransitionGameRunEvent), Filter<LevelTransitionGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("RECYCLE_WEAPON", nameof(RecycleWeaponGameRunEvent), Filter<RecycleWeaponGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("TRANSFORM_SCYTHE", nameof(TransformScytheGameRunEvent), Filter<TransformScytheGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("UNLOCK_CURSE", nameof(UnlockCurseGameRunEvent), Filter<UnlockCurseGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("UNLOCK_ITEM", nameof(UnlockItemGameRunEvent), Filter<UnlockItemGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("UPGRADE_WEAPON", nameof(UpgradeWeaponGameRunEvent), Filter<UpgradeWeaponGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("USE_ANIMA", nameof(UseAnimaGameRunEvent), Filter<UseAnimaGameRunEventFilterData>(null)));
            list.achievements.Add(Achievement("USE_REST_ATTACK", nameof(UseRestAttackGameRunEvent), Filter<UseRestAttackGameRunEventFilter>(null)));
            list.achievements.Add(Achievement("ALL_CODEX", nameof(AllCodexEntriesGameRunEvent), null));
            Resources.Register(nameof(AchievementList), list);
        }

        private static AchievementData Achievement(string name, string eventName, GameRunEventFilterData filter)
        {
            return Achievement(Create<GameRunEventAchievement>(name, eventName, filter, null));
        }

        private static AchievementData Achievement(GameRunEventAchievement achievement)
        {
            AchievementData data = new AchievementData { uniqueName = achievement.name, achievement = achievement };
            data.idPerPlatform.steamID = "ACH_" + achievement.name.Replace(' ', '_');
            return data;
        }

        private static T Create<T>(string name, string eventName, GameRunEventFilterData filter, System.Action<T> set) where T : GameRunEventAchievement
        {
            T achievement = ScriptableObject.CreateInstance<T>();
            achievement.name = name;
            achievement.eventName = eventName;
            if (filter != null)
            {
                achievement.eventFilters.Add(filter);
            }
            set?.Invoke(achievement);
            return achievement;
        }

        private static T Filter<T>(System.Action<T> set) where T : GameRunEventFilterData
        {
            T filter = ScriptableObject.CreateInstance<T>();
            set?.Invoke(filter);
            return filter;
        }

        /// <summary>The contractor's and the renovator's: a first contract, all of them, all of each weapon type, all renovations.</summary>
        private static void Purchases(List<AchievementData> list)
        {
            string bought = nameof(BuyContractGameRunEvent);
            list.Add(Achievement(Create<BuyAContractAchievement>(BuyContract, bought, Filter<BuyContractGameRunEventFilterData>(null), null)));
            list.Add(Achievement(Create<BuyAllContractsAchievement>("BUY_ALL_CONTRACTS", bought, null, null)));
            list.Add(Achievement(Create<BuyAllScythesContractsAchievement>("BUY_ALL_SCYTHES", bought, WeaponType(ContractData.WType.SCYTHE), null)));
            list.Add(Achievement(Create<BuyAllCapesContractsAchievement>("BUY_ALL_CAPES", bought, WeaponType(ContractData.WType.CAPE), null)));
            list.Add(Achievement(Create<BuyAllSpellsContractsAchievement>("BUY_ALL_SPELLS", bought, WeaponType(ContractData.WType.SPELL), null)));
            list.Add(Achievement(Create<BuyAllRenovatorItemsAchievement>("BUY_ALL_RENOVATIONS", nameof(BuyRenovatorItemGameRunEvent), Filter<BuyRenovatorItemGameRunEventFilterData>(null), null)));
        }

        private static BuyContractGameRunEventFilterData WeaponType(ContractData.WType type)
        {
            return Filter<BuyContractGameRunEventFilterData>(f => { f.checkWeaponType = true; f.weaponType = type; });
        }

        /// <summary>
        /// The lobby's talks: the keeper's dialogs read, the employees met (the speakers' names before
        /// their '_'), the talkers interacted with, a quest dialog told, the guide's dialogs read and a
        /// selectable dialog chosen by a spot. The dialogs join once they are made (<see cref="Dialogs"/>).
        /// </summary>
        private static void Talks(List<AchievementData> list)
        {
            string read = nameof(DialogReadGameRunEvent);
            quinn = Create<ReadXPumpQuinnDialogsAchievement>(ReadQuinn, read, Filter<DialogReadGameRunEventFilterData>(null), a => a.numberOfDialogsToRead = 1);
            quest = Create<FinishSpecificQuestAchievement>("FINISH_QUEST", read, Filter<DialogReadGameRunEventFilterData>(null), null);
            guide = Create<ReadAllPatickTourGuideDialogsAchievement>("READ_GUIDE", read, Filter<DialogReadGameRunEventFilterData>(null), a => a.dialogs = new List<QuestDialogData>());
            list.Add(Achievement(quinn));
            list.Add(Achievement(quest));
            list.Add(Achievement(guide));
            list.Add(Achievement(Create<MeetAllEmployeesAchievement>("MEET_ALL_EMPLOYEES", read, null, a => a.neededCharacters = new List<string> { "Keeper", "Contractor" })));
            list.Add(Achievement(Create<InteractWithAllNpcsAchievement>(MeetStaff, nameof(InteractWithNPCGameRunEvent), null, a => a.amountNeeded = 2)));
            list.Add(Achievement("DIALOG_SELECTED", nameof(DialogSelectedGameRunEvent), Filter<DialogSelectedGameRunEventFilterData>(null)));
        }

        /// <summary>The dialogs that the talks' achievements read: the keeper's words, the keeper's quest dialog, the guide's dialog.</summary>
        public static void Dialogs(CharacterDialogData keeper, QuestDialogData keeperQuest, QuestDialogData guideDialog)
        {
            ((DialogReadGameRunEventFilterData)quinn.eventFilters[0]).checkCharacterDialog.values.Add(keeper);
            quest.neededDialog = keeperQuest;
            ((DialogReadGameRunEventFilterData)quest.eventFilters[0]).checkDialog.values.Add(keeperQuest);
            guide.dialogs.Add(guideDialog);
            ((DialogReadGameRunEventFilterData)guide.eventFilters[0]).checkDialog.values.Add(guideDialog);
        }

        /// <summary>An action that sends the event that a T makes from the action's caller.</summary>
        public static SendGameRunEventAction Send<T>() where T : GameRunEventCreator
        {
            SendGameRunEventAction send = ScriptableObject.CreateInstance<SendGameRunEventAction>();
            send.creator = ScriptableObject.CreateInstance<T>();
            return send;
        }

        /// <summary>A talker's open action: tells the run that the player talks to the NPC of that name.</summary>
        public static SendGameRunEventAction Interact(string npcName)
        {
            SendGameRunEventAction send = Send<InteractWithNPCGameRunEventCreator>();
            ((InteractWithNPCGameRunEventCreator)send.creator).NPCName = npcName;
            return send;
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

        private static List<EndOfGameRunChallengeData> endOfRunChallenges;

        /// <summary>
        /// The run manager's end-of-run data: a challenge of 250, 500 and 750 points at the three difficulties and
        /// one of curses and one of weapon upgrades that give none; the rest room's challenge; gauges of 100, 200, 300 and 400 points,
        /// which hold more than a run gives: the death screen pays each gauge once, and points past the last would refill it on the screen only.
        /// </summary>
        public static DA_GameRunManagerData EndOfRunData()
        {
            DA_GameRunManagerData data = ScriptableObject.CreateInstance<DA_GameRunManagerData>();
            // The challenges are saved with the run by name: made once and held by the save database,
            // so a slot loaded in this boot or the next finds them again.
            if (endOfRunChallenges == null)
            {
                DifficultyCheckEndOfGameRunChallengeData difficulty = Challenge<DifficultyCheckEndOfGameRunChallengeData>();
                for (int i = 0; i < 3; i++)
                {
                    difficulty.difficultyPoints.Add(new DifficultyCheckEndOfGameRunChallengeData.DifficultyPoints { difficultyIndex = i, givenPoints = 250 * (i + 1), challengeLocName = ContractsData.Term("Challenge/Difficulty", "Difficulty"), challengeLocDesc = ContractsData.Term("Challenge/Difficulty_Desc", "A run at this difficulty") });
                }
                endOfRunChallenges = new List<EndOfGameRunChallengeData> { difficulty, Challenge<CurseCheckEndOfGameRunChallengeData>(), Challenge<WeaponUpgradeCheckEndOfGameRunChallengeData>() };
            }
            foreach (EndOfGameRunChallengeData challenge in endOfRunChallenges)
            {
                data.endOfRunChallenges.Add(challenge);
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(challenge))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(challenge);
                }
            }
            data.breakroomChallenges.Add(RestRoomChallenges.Collector());
            data.EndRunRewardGauges.Add(Gauge(100, 40));
            data.EndRunRewardGauges.Add(Gauge(200, 70));
            data.EndRunRewardGauges.Add(Gauge(300, 100));
            data.EndRunRewardGauges.Add(Gauge(400, 130));
            return data;
        }

        private static T Challenge<T>() where T : EndOfGameRunChallengeData
        {
            T challenge = ScriptableObject.CreateInstance<T>();
            challenge.name = typeof(T).Name;
            return challenge;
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
