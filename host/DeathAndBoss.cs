using System;
using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using Magic.GPE.Link;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's death and the boss fights as the game's assets and level scenes hold them: the
    /// player asset whose death manager loads the death screen, the death screen and its challenge
    /// row, the boss life bar, the global status manager, and the world's boss room: its arena with
    /// doors, intro and outro cinematics, boss and reward, and the run's last elevator.
    /// </summary>
    public static class DeathAndBoss
    {
        public const string DeathScreenKey = "DeathScreen";
        public const string ChallengeKey = "DeathScreenChallenge";
        public const string BossLifeBarKey = "BossLifeBar";
        public const string ArenaRewardKey = "ArenaReward";
        public const string RunTitleTerm = "Statistics/RunTitle";
        public const string LevelTerm = "Statistics/Level";
        public const string FailedTerm = "Statistics/Failed";
        public const string PartialSucceedTerm = "Statistics/PartialSucceed";
        public const string SucceedTerm = "Statistics/Succeed";

        /// <summary>The managers object's part and the assets that the death and boss code loads.</summary>
        public static void AddManagers(GameObject managers)
        {
            managers.AddComponent<DA_GlobalStatusManager>();
            // The assets outlive the title scene, as loaded assets do.
            foreach (GameObject asset in new[] { DeathScreen(), ChallengeRow(), BossLifeBar(), ArenaRewardPrefab(), PlayerAsset() })
            {
                UnityEngine.Object.DontDestroyOnLoad(asset);
                Addressables.Register(asset.name, asset);
            }
            UIObjectsList.List.bossLifeBarUI = new MagicAsset(BossLifeBarKey);
            // The boss reward: the arena reward, nothing more when broken.
            DA_ArenaRewardSettings rewards = ScriptableObject.CreateInstance<DA_ArenaRewardSettings>();
            rewards.mainRewardCollectible = new MagicAsset(ArenaRewardKey);
            rewards.bossRewards.randomL = ScriptableObject.CreateInstance<RandomList>();
            // Beside it, the boss drops a weapon.
            rewards.bossRewards.randomL.allAssets.allAssets.Add(new AssetAndWeight { asset = EconomyMore.WeaponGiver() });
            rewards.miniBossRewards.randomL = ScriptableObject.CreateInstance<RandomList>();
            // An extra reward beside the main one: good souls.
            rewards.RandomRewardRepartition.Add("GoodSouls", new DA_ArenaRewardSettings.RandomRewardInfo { chance = 1f, assetRef = new MagicAsset(EconomyScene.GoodSoulKey), onRewardOpen = new GameAction[0] });
            rewards.overrideReceiveDamage.Add(new ArenaRewardSettings.OverrideReceiveDamageActions { linkedReceiveDamageGroup = ScriptableObject.CreateInstance<OnReceiveDamageActionGroup>() });
            Resources.Register(nameof(ArenaRewardSettings), rewards);
            // The room categories that the run statistics show, those of the run's level data.
            ChunkCategoryList categories = ScriptableObject.CreateInstance<ChunkCategoryList>();
            foreach (string category in RunData.Categories)
            {
                categories.all.Add(new ChunkCategoryList.ChunkInfo { name = category, ingameName = category });
            }
            Resources.Register(nameof(ChunkCategoryList), categories);
            BossUIBehaviour.lifeBarModule = null;
            // The run statistics title and the level-up popup's level are formats of a number, the attempt's status plain words; their words are not part of the scripts.
            if (LocalizationManager.GetTermTranslation(RunTitleTerm) == null)
            {
                LanguageSourceData terms = new LanguageSourceData();
                terms.AddLanguage("English", "en");
                terms.AddLanguage("French", "fr");
                terms.AddTerm(RunTitleTerm).Languages = new[] { "{0}", "{0}" };
                terms.AddTerm(LevelTerm).Languages = new[] { "{0}", "{0}" };
                terms.AddTerm(FailedTerm).Languages = new[] { "Failed", "Failed" };
                terms.AddTerm(PartialSucceedTerm).Languages = new[] { "Partly cleared", "Partly cleared" };
                terms.AddTerm(SucceedTerm).Languages = new[] { "Cleared", "Cleared" };
                LocalizationManager.AddSource(terms);
            }
            // The boss's dialogs, made once and listed in the save database, so a save reads back which were read.
            if (BossTalk == null)
            {
                BossSpeaker = WorldDialogs.Speaker("Boss");
                CharacterDialogData boss = BossSpeaker;
                BossTalk = WorldDialogs.Dialog<SelectableDialogData>("BossTalk", boss, ContractsData.Term("Boss/Versus1", "You came."), ContractsData.Term("Boss/Versus2", "Now you fall."));
                BossTalk.priority = 1;
                BossTalkAgain = WorldDialogs.Dialog<SelectableDialogData>("BossTalkAgain", boss, ContractsData.Term("Boss/Again1", "You again."), ContractsData.Term("Boss/Again2", "Fall again."));
                BossTalkAgain.nbRunDisableAfterRead = 0;
            }
            foreach (ScriptableObject asset in new ScriptableObject[] { BossTalk, BossTalkAgain })
            {
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(asset))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(asset);
                }
            }
        }

        /// <summary>The first fight's dialog, read once; the later fights' one, read again at each.</summary>
        public static SelectableDialogData BossTalk { get; private set; }

        public static SelectableDialogData BossTalkAgain { get; private set; }

        /// <summary>The boss as its dialogs' lines name it; the versus screen lights its side for the lines of this very speaker.</summary>
        private static CharacterDialogData BossSpeaker { get; set; }

        /// <summary>The player asset: the player prefab, its death run by the death manager that reloads.</summary>
        private static GameObject PlayerAsset()
        {
            GameObject prefab = PlayerPrefab.Register();
            prefab.name = PlayerPrefab.AssetKey;
            UnityEngine.Object.DestroyImmediate(prefab.GetComponent<DeathManager>());
            prefab.AddComponent<ReloadDeathManager>().deathScreen = new MagicAsset(DeathScreenKey);
            if (prefab.GetComponent<StatusBehavior>() == null)
            {
                prefab.AddComponent<StatusBehavior>();
            }
            return prefab;
        }

        private static GameObject DeathScreen()
        {
            GameObject root = Prefab(DeathScreenKey);
            DeathScreenUI screen = root.AddComponent<DeathScreenUI>();
            screen.moduleName = DeathScreenKey;
            screen.challengePrefab = new MagicAsset(ChallengeKey);
            screen.easyModeDisplayPrefab = new MagicAsset("EasyModeAdvice");
            Filled(screen);
            // The level-up popup's row of a reward gained.
            screen.levelUpUI.levelTerm = LevelTerm;
            screen.levelUpUI.onLevelUp = new GameAction[] { RunAchievements.Send<LevelUpGameRunEventCreator>() };
            screen.levelUpUI.contentPrefab.AddComponent<LevelUpDescriptionSlotUI>().text = FirstScene.Text("Text", screen.levelUpUI.contentPrefab.transform);
            RunStatistics(screen.statsPanel);
            Transition(screen.animator, "Open", screen.challengesState, null);
            screen.scrollRect.content = (RectTransform)FirstScene.UI("Content", screen.scrollRect.transform).transform;
            screen.scrollRect.viewport = (RectTransform)FirstScene.UI("Viewport", screen.scrollRect.transform).transform;
            screen.scrollRect.content.sizeDelta = new Vector2(800f, 1000f);
            screen.scrollRect.viewport.sizeDelta = new Vector2(800f, 520f);
            return root;
        }

        /// <summary>A run statistics panel: its title and its slots for rooms, weapons and curses.</summary>
        public static void RunStatistics(StatisticsPanelUI stats)
        {
            stats.titleTerm = RunTitleTerm;
            stats.failedTerm = FailedTerm;
            stats.partialSucceedTerm = PartialSucceedTerm;
            stats.succeedTerm = SucceedTerm;
            stats.availableChunkUI = Slots(stats, "Chunk", 30);
            stats.availableRestroomUI = Slots(stats, "Restroom", 10);
            stats.weapons = Slots(stats, "Weapon", 3);
            // A weapon slot lights the visual of its weapon's rarity, by the rarity's value: one for each.
            foreach (StatisticsPanelElementUI weapon in stats.weapons)
            {
                weapon.rarity = Array.ConvertAll(Enum.GetNames(typeof(CursesList.CurseDescriptor.CurseRarity)), rarity => FirstScene.UI(rarity, weapon.transform));
            }
            stats.redCurses = Slots(stats, "RedCurse", 10);
            stats.blueCurses = Slots(stats, "BlueCurse", 10);
            stats.greenCurses = Slots(stats, "GreenCurse", 10);
            stats.badCurses = Slots(stats, "BadCurse", 10);
        }

        /// <summary>The general statistics panel's rows: one text for each statistic counted across runs.</summary>
        public static void GeneralStatistics(GeneralStatisticsPanelUI panel)
        {
            foreach (SavedStatisticsManagerData.GeneralStatisticData statistic in RunAchievements.GeneralStatistics())
            {
                panel.eventStatsLinks.Add(new GeneralStatisticsPanelUI.EventStatsLink { eventName = statistic.name, valueText = FirstScene.Text(statistic.name, panel.transform) });
            }
        }

        /// <summary>The panel's slots of one kind, each an icon with its texts.</summary>
        private static StatisticsPanelElementUI[] Slots(StatisticsPanelUI panel, string name, int count)
        {
            StatisticsPanelElementUI[] slots = new StatisticsPanelElementUI[count];
            for (int i = 0; i < count; i++)
            {
                slots[i] = Filled(FirstScene.Module<StatisticsPanelElementUI>(name, panel.transform));
            }
            return slots;
        }

        private static GameObject ChallengeRow()
        {
            GameObject root = Prefab(ChallengeKey);
            DeathScreenChallengeUI row = root.AddComponent<DeathScreenChallengeUI>();
            // The row's animation events call its event handler, beside the animator on the row itself.
            row.animator = root.AddComponent<Animator>();
            Filled(row);
            root.AddComponent<DeathScreenChallengeAnimEventHandler>().challengeUI = row;
            Transition(row.animator, "Display", "Display", nameof(DeathScreenChallengeAnimEventHandler.FinishChallengeDisplay));
            return root;
        }

        private static GameObject BossLifeBar()
        {
            GameObject root = Prefab(BossLifeBarKey);
            root.AddComponent<UIModule>().moduleName = BossLifeBarKey;
            Filled(FirstScene.Module<DeathApprenticeBossLifeBar>("Bar", root.transform)).progressBarRectTransform.sizeDelta = new Vector2(600f, 20f);
            return root;
        }

        /// <summary>The arena's reward: a breakable controller whose breaking opens it.</summary>
        private static GameObject ArenaRewardPrefab()
        {
            GameObject root = new GameObject(ArenaRewardKey, typeof(BoxCollider2D), typeof(Animator));
            root.SetActive(false);
            // Hit, but walked through, opened or not.
            root.GetComponent<BoxCollider2D>().isTrigger = true;
            root.AddComponent<MagicCustomController>().controllerType = "Reward";
            root.AddComponent<ClassicHealthManager>().allData.SetDefaultData(ScriptableObject.CreateInstance<GenericHealthManagerData>());
            root.AddComponent<SimpleDeathManager>();
            root.AddComponent<DamageReceiver>();
            // The camera's pull towards the reward while it opens.
            root.AddComponent<DA_ArenaReward>().cameraInfluence = Child("CameraInfluence", root, Vector3.zero);
            return root;
        }

        public const string BossRoom = "Room_W1_Boss";
        public const float BossLife = 40f;
        public const float BossDamage = 10f;

        /// <summary>
        /// The world's boss room: the elevator the player arrives by, the boss arena with its doors,
        /// its versus intro and its boss, and the run's last elevator that the outro brings up.
        /// </summary>
        public static void BuildBossRoom()
        {
            Transform room = RunFlow.BuildRoom(BossRoom);
            WorldCinematics.EnsureCinematicManager();
            BossFightBehaviour fight = BossArena(room, new Vector3(12f, 0f, 0f));
            LevelTransitionBehaviour last = RunFlowElevator.BuildLast(room, new Vector3(8f, 0f, 0f), WorldCinematics.EndVideo(room, 2f, 2f));
            fight.outroDirector.stopped += _ => last.gameObject.SetActive(true);
        }

        /// <summary>
        /// A boss arena: the boss at its spot, two boss doors, the intro (the versus screen, started
        /// when the player enters the arena; its start and end begin and end the intro) and the
        /// outro (the war boss cutscene, played once the boss is dead).
        /// </summary>
        private static BossFightBehaviour BossArena(Transform room, Vector3 center)
        {
            GameObject root = new GameObject("BossArena");
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.transform.position = center;
            BossFightBehaviour fight = Filled(root.AddComponent<BossFightBehaviour>());
            fight.bossIcon = Sprite.Create(new Texture2D(64, 128), new Rect(0f, 0f, 64f, 128f), new Vector2(0.5f, 0f));
            fight.doors.Add(Door(root, center + new Vector3(-8f, 0f, 0f)));
            fight.doors.Add(Door(root, center + new Vector3(8f, 0f, 0f)));
            fight.rewardSpawnPosition = Child("RewardSpot", root, center + new Vector3(0f, 1f, 0f)).transform;
            CharacterDialogData boss = BossSpeaker;
            WorldDialogs.EnsureDialogUI(BossTalk, BossTalkAgain);
            fight.introDirector = WorldCinematics.VersusCinematic(root.transform, new List<SelectableDialogData> { BossTalk, BossTalkAgain }, boss, 1f).director;
            fight.introDirector.played += _ => fight.OnBeginIntro();
            fight.introDirector.stopped += _ => fight.OnAfterIntro();
            fight.onAfterIntroActions = new GameAction[] { ScriptableObject.CreateInstance<GivePlayerControlGameAction>() };
            World5BossCutsceneHelper cutscene = TimelineCinematics.World5BossCutscene(root.transform, 2d, 1d, WorldDialogs.Dialog<DialogData>("BossLastWords", boss, ContractsData.Term("Boss/LastWords", "Not yet...")));
            fight.outroDirector = cutscene.director;
            fight.outroDirector.played += _ => fight.OnBeginOutro();
            fight.outroDirector.stopped += _ => fight.OnAfterOutro();
            // After the outro, a second reward beside the first, which breaks into two bags of money.
            RewardActionWithCustomBadSouls bags = ScriptableObject.CreateInstance<RewardActionWithCustomBadSouls>();
            bags.offset = new Vector3(2f, 0f, 0f);
            bags.onReceiveGroup = ScriptableObject.CreateInstance<OnReceiveDamageActionGroup>();
            SpawnCollectibleAction money = ScriptableObject.CreateInstance<SpawnCollectibleAction>();
            money.collectibleToSpawn = new MagicAsset(EconomyScene.SoulBagKey);
            money.spawnNumber = 2;
            bags.onReceiveGroup.actions.Add(money);
            fight.onAfterOutroActions = new List<GameAction>(RunAchievements.BossBeatenActions()) { ScriptableObject.CreateInstance<BeatTimeBossGameAction>(), bags }.ToArray();

            MagicCustomController bossController = EnemyPrefab.Build(center + new Vector3(4f, 0f, 0f), BossDamage, BossLife);
            bossController.gameObject.SetActive(false);
            bossController.transform.SetParent(root.transform, true);
            bossController.controllerTags.Add("Boss");
            // The intro's last signal shows the boss's art and places the player and the boss for the fight.
            SpawnFakeBossAfterCine spawn = Child("FakeBossSpawn", root, center).AddComponent<SpawnFakeBossAfterCine>();
            spawn.boss = spawn.graph = Child("BossArt", root, center + new Vector3(4f, 0f, 0f));
            spawn.boss.AddComponent<Animator>();
            spawn.boss.SetActive(false);
            spawn.AnimatorOverride = new RuntimeAnimatorController { name = "BossFight" };
            spawn.playerPosition = Child("PlayerSpot", root, center + new Vector3(-5f, 0f, 0f));
            spawn.bossPosition = Child("BossSpot", root, center + new Vector3(4f, 0f, 0f));
            spawn.refBoss = bossController.gameObject.AddComponent<TimelineControllerStateSignal>();
            ((UnityEngine.Timeline.TimelineAsset)fight.introDirector.playableAsset).CreateTrack<SignalTrack>("Signals").Emit(0.9d, spawn.SpawnFakeBoss);
            BossUIBehaviour bossUI = bossController.gameObject.AddComponent<BossUIBehaviour>();
            bossUI.bossIcon = fight.bossIcon;
            fight.introDirector.stopped += _ => bossUI.DisplayLifeBar();
            // The player's death in the fight hides the bar under the death screen.
            fight.introDirector.stopped += _ => PlayerSpawner.GetFirstPlayer().controller.GetComponent<DeathManager>().OnDeath += dead => bossUI.HideLifeBar();
            // The fight's end enables the cutscene, which the arena plays once the boss has been dead for half a second.
            bossController.GetComponent<DeathManager>().OnDeath += _ =>
            {
                bossUI.HideLifeBar();
                cutscene.gameObject.SetActive(true);
            };
            CheckControllerState bossDead = Child("BossDead", root, center).AddComponent<CheckControllerState>();
            bossDead.state = "Dead";
            bossDead.timeInState = 0.5f;
            bossDead.Link(bossController.gameObject);
            fight.Link(bossController.gameObject);

            GameObject entry = Child("ArenaEntry", root, center + new Vector3(-6f, 0f, 0f));
            BoxCollider2D entryBox = entry.AddComponent<BoxCollider2D>();
            entryBox.isTrigger = true;
            entryBox.size = new Vector2(1f, 6f);
            DA_BossActivateTimeline activate = entry.AddComponent<DA_BossActivateTimeline>();
            activate.director = fight.introDirector;
            entry.AddComponent<TriggerListener>().OnTriggerEnter += col =>
            {
                if (col.GetComponentInParent<PlayerDeathApprenticeControllableController>())
                {
                    activate.ReceiveEvent(new MagicEvent { eventName = MagicEventName.activableEvent });
                }
            };

            // The intro's end draws the camera toward the boss, the outro's end lets it go.
            BossInfluenceCamOnTrigger influence = WorldCamera.BossInfluence(bossController.transform.position, 1f);
            influence.transform.SetParent(root.transform, true);
            ActivateTimeline outro = Child("Outro", root, center).AddComponent<ActivateTimeline>();
            outro.director = fight.outroDirector;
            Link(bossDead, outro);
            Link(activate, influence);
            Link(outro, influence);

            root.SetActive(true);
            bossController.gameObject.SetActive(true);
            return fight;
        }

        /// <summary>The level's link from an object to another: the sender's event goes to the receiver.</summary>
        private static void Link(MonoBehaviour sender, MonoBehaviour receiver)
        {
            LevelLink link = sender.gameObject.AddComponent<LevelLink>();
            link.sender = sender;
            link.receivers = new List<MonoBehaviour> { receiver };
        }

        private static BossFightDoorBehavior Door(GameObject arena, Vector3 position)
        {
            GameObject go = Child("BossDoor", arena, position);
            go.AddComponent<Animator>();
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 5f);
            box.offset = new Vector2(0f, 2.5f);
            BossFightDoorBehavior door = go.AddComponent<BossFightDoorBehavior>();
            door.startOpen = true;
            return door;
        }

        /// <summary>An animator transition of the UI asset: the parameter sends it to the state, whose end fires the event.</summary>
        private static void Transition(Animator animator, string parameter, string state, string endEvent)
        {
            UIStateAnimation anim = animator.gameObject.AddComponent<UIStateAnimation>();
            anim.animator = animator;
            anim.parameter = parameter;
            anim.state = state;
            anim.endEvent = endEvent;
        }

        private static GameObject Prefab(string name)
        {
            GameObject root = FirstScene.UI(name, null);
            root.SetActive(false);
            return root;
        }

        public static GameObject Child(string name, GameObject parent, Vector3 position)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.transform.position = position;
            return child;
        }

        /// <summary>
        /// Gives a UI script the widgets that its prefab holds: each empty widget field a child
        /// with that widget (UI scripts among them filled the same way, a few levels down), a
        /// widget array one widget, other arrays and lists empty, data assets their defaults.
        /// </summary>
        public static T Filled<T>(T target) where T : UnityEngine.Object
        {
            Fill(target, target as Component, target, 3);
            return target;
        }

        private static void Fill(object target, Component owner, object root, int depth)
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (field.IsInitOnly || (value is UnityEngine.Object o ? o : value != null) || type.IsAbstract)
                {
                    continue;
                }
                if (type.IsArray)
                {
                    Type element = type.GetElementType();
                    Array array = Array.CreateInstance(element, Widget(element) && owner ? 1 : 0);
                    if (array.Length == 1)
                    {
                        array.SetValue(Make(element, field.Name, owner, root, depth), 0);
                    }
                    value = array;
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (target is UIModule && field.Name == nameof(UIModule.canvasGroup))
                {
                    // A module fades the group on its own object.
                    value = owner.GetComponent<CanvasGroup>();
                }
                else if (Widget(type) && owner)
                {
                    value = type.IsInstanceOfType(root) ? root : Make(type, field.Name, owner, root, depth);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    value = ScriptableObject.CreateInstance(type);
                }
                else if (type == typeof(AnimationCurve))
                {
                    value = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                }
                field.SetValue(target, value);
            }
        }

        private static bool Widget(Type type)
        {
            return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(MagicCustomController).IsAssignableFrom(type));
        }

        private static object Make(Type type, string name, Component owner, object root, int depth)
        {
            GameObject go = FirstScene.UI(name, owner.transform);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            if (type == typeof(Localize))
            {
                // The text that the localized term goes into.
                go.AddComponent<TMPro.TextMeshProUGUI>();
            }
            Component widget = go.GetComponent(type) ?? go.AddComponent(type);
            if (widget is MonoBehaviour && depth > 1)
            {
                Fill(widget, widget, root, depth - 1);
            }
            return widget;
        }
    }
}
