using System.Reflection;
using I2.Loc;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay.GameRunEvents.Actions;
using Magic.Packages.MagicLoading.Runtime.Loading;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The lobby's and levels' NPCs that quests and spots drive, as their scenes hold them: the
    /// contractor who opens the contractor menu and may tell a quest dialog or a chatter after it,
    /// an NPC spot that places an NPC with the dialog it chose, the spots that hand the keeper and
    /// an NPC that talks in bubbles in its zone their dialogs, a spot that leaves a gift once; and
    /// the quest assets they read.
    /// </summary>
    public static class DialogQuests
    {
        public const string SpotNpcKey = "NPC/SpotNpc";
        public const string BubbleKey = "UI/DialogBubble";

        /// <summary>The lobby keeper's dialog, told when the player interacts with it.</summary>
        public static SelectableDialogData KeeperTalk { get; private set; }
        /// <summary>The lobby spot's dialogs: its chatter, and the quest dialog that it chooses once the keeper's and its chatter are read.</summary>
        public static SelectableDialogData SpotTalk { get; private set; }
        public static QuestDialogData AllHeard { get; private set; }
        public static SelectableDialogData BubbleTalk { get; private set; }
        /// <summary>The contractor's dialog after its menu, once the player holds more than 5 gold, until it is read.</summary>
        public static QuestDialogData ContractorRich { get; private set; }
        /// <summary>The contractor's dialog after its menu, once a run was tried and the spot's quest dialog read, the player whole and armed, until it is read.</summary>
        public static QuestDialogData ContractorRegular { get; private set; }
        public static NPCSpotData LobbySpot { get; private set; }
        public static NPCSpotData KeeperSpot { get; private set; }
        public static NPCSpotData BubbleSpot { get; private set; }
        /// <summary>The gift spot's data: a soul bag, left once the keeper's talk is read.</summary>
        public static BasicObjectSpotData GiftSpot { get; private set; }
        public static RandomList SpotChatter { get; private set; }
        public static RandomList KeeperChatter { get; private set; }
        public static RandomList BubbleChatter { get; private set; }
        public static RandomList ContractorChatter { get; private set; }

        /// <summary>
        /// The first scene's part of dialogs: the run's dialog list, the spots' list and the dialog
        /// manager's read action that sends the dialog read event. The assets are made once, as a
        /// build holds them, so a save made in one boot reads back the same dialogs in the next.
        /// </summary>
        public static void Register(GameObject managers)
        {
            if (KeeperTalk == null)
            {
                // Each spot's NPC speaks for itself, so the spots of the lobby never share a speaker.
                CharacterDialogData keeper = WorldDialogs.Speaker("Keeper");
                CharacterDialogData visitor = WorldDialogs.Speaker("Visitor");
                CharacterDialogData talker = WorldDialogs.Speaker("Talker");
                KeeperTalk = WorldDialogs.Dialog<SelectableDialogData>("Keeper_Talk", keeper, "Hello", "Goodbye");
                SpotTalk = WorldDialogs.Dialog<SelectableDialogData>("Spot_Talk", visitor, "Welcome back");
                AllHeard = AfterAllRead("Spot_AllHeard", visitor, "All heard", KeeperTalk, SpotTalk);
                AllHeard.priority = 1;
                // The spot's NPC placed with it has the renovator show its bought item once.
                AddForcedRenovatorObjectAction forced = ScriptableObject.CreateInstance<AddForcedRenovatorObjectAction>();
                forced.consumeAfterUse = true;
                forced.renovatorDatas = new System.Collections.Generic.List<RenovatorData> { ContractsData.BoughtRenovation };
                AllHeard.onSpawnedActions = new GameAction[] { forced };
                BubbleTalk = WorldDialogs.Dialog<SelectableDialogData>("Bubble_Talk", talker, ContractsData.Term("One", "One"), ContractsData.Term("Two", "Two"));
                BubbleTalk.dialogFormat = DialogData.EDialogFormat.Bubble;
                CharacterDialogData contractor = WorldDialogs.Speaker("Contractor");
                ContractorRich = GoldQuestDialog("Contractor_Rich", contractor, "Rich now", 5);
                LobbySpot = SpotData("LobbySpot", SpotTalk, AllHeard);
                SpotChatter = Chatter(visitor, DialogData.EDialogFormat.Classic, "Nice day", "Busy day");
                LobbySpot.randomDialogs.randomL = SpotChatter;
                KeeperSpot = SpotData("KeeperSpot", KeeperTalk);
                BubbleSpot = SpotData("BubbleSpot", BubbleTalk);
                KeeperChatter = Chatter(keeper, DialogData.EDialogFormat.Classic, "Still here?", "Off you go");
                BubbleChatter = Chatter(talker, DialogData.EDialogFormat.Bubble, "Hum", "La la");
                ContractorChatter = Chatter(contractor, DialogData.EDialogFormat.Bubble, "Come again", "Good luck");
                ContractsData.Set(ContractorRich.conditionsQuestsContainer.questsData[0], "guid", ContractorRich.name + "_Gold");
                ContractorRegular = CheckedQuestDialog("Contractor_Regular", contractor, "Back again");
                ContractsData.Set(AllHeard.unlockQuestsContainer.questsData[0], "guid", AllHeard.name + "_AllRead");
                SpotTalk.onSelectedGameActions = new GameAction[] { RunAchievements.Send<DialogSelectedGameRunEventCreator>() };
                RunAchievements.Dialogs(keeper, AllHeard, ContractorRich);
                GiftSpot = ScriptableObject.CreateInstance<BasicObjectSpotData>();
                GiftSpot.name = "GiftSpot";
                ContractsData.Set(GiftSpot, "guid", GiftSpot.name);
                GiftSpot.chanceToDisplayNothing = 0f;
                GiftSpot.spawnOneTime = true;
                GiftSpot.objectToSpawn = new MagicAsset(EconomyScene.SoulBagKey);
                GiftSpot.questsToDo.Add(ReadQuest("GiftSpot_KeeperRead", KeeperTalk));
                ContractsData.Set(GiftSpot.questsToDo[0], "guid", GiftSpot.questsToDo[0].name);
            }
            // Listed in the save database, so a save reads the dialogs, their quests and the spots back.
            foreach (ScriptableObject asset in new ScriptableObject[] { KeeperTalk, SpotTalk, AllHeard, BubbleTalk, ContractorRich, LobbySpot, KeeperSpot, BubbleSpot, GiftSpot, GiftSpot.questsToDo[0], ContractorRich.conditionsQuestsContainer.questsData[0], ContractorRegular, ContractorRegular.conditionsQuestsContainer.questsData[0], AllHeard.unlockQuestsContainer.questsData[0] })
            {
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(asset))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(asset);
                }
            }
            DialogManager dialogs = managers.GetComponent<DialogManager>();
            dialogs.allDialogData.all.AddRange(new DialogData[] { KeeperTalk, SpotTalk, AllHeard, BubbleTalk, ContractorRich, ContractorRegular });
            SendGameRunEventAction send = ScriptableObject.CreateInstance<SendGameRunEventAction>();
            send.creator = ScriptableObject.CreateInstance<DialogReadGameRunEventCreator>();
            dialogs.onReadDialog.Add(send);
            ObjectSpotManager spots = managers.GetComponent<ObjectSpotManager>();
            spots.spotDataList.all.AddRange(new ObjectSpotData[] { LobbySpot, KeeperSpot, BubbleSpot, GiftSpot });
            spots.deathCharacter = WorldDialogs.Speaker("Death");
            if (ResourceLoader.Load(new MagicAsset(SpotNpcKey)) == null)
            {
                ContractsScene.Prefab(SpotNpcKey, WorldDialogs.TalkingNpc("SpotNpc", Vector3.zero, NPCDialogManagerBehaviour.ActivationType.InputListener).gameObject);
            }
            if (ResourceLoader.Load(new MagicAsset(BubbleKey)) == null)
            {
                ContractsScene.Prefab(BubbleKey, Bubble());
            }
        }

        /// <summary>The contractor: interacting opens the contractor menu; after it one of afterMenuDialogs may be told.</summary>
        public static ContractorNPC Contractor(Vector3 position, params QuestDialogData[] afterMenuDialogs)
        {
            GameObject root = WorldDialogs.TalkingNpc("ContractorNPC", position, NPCDialogManagerBehaviour.ActivationType.GameplayNPC).gameObject;
            ContractorNPC npc = root.AddComponent<ContractorNPC>();
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "ContractorUI";
            data.afterMenuQuestDialogs.AddRange(afterMenuDialogs);
            data.onValidateAfterMenuRandomDials.randomL = data.onCancelAfterMenuRandomDials.randomL = ContractorChatter;
            typeof(GameplayNPC<GameplayNPCData>).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(npc, data);
            npc.inputListener = root.GetComponentInChildren<InputListener>();
            npc.dialogManagerBehaviour = root.GetComponent<NPCDialogManagerBehaviour>();
            // Off from the press that opens the menu until the menu closes, so the menu's buy press does not open it again.
            npc.dialogManagerBehaviour.inputListener.onlyWorkOnce = true;
            Bubbles(npc.dialogManagerBehaviour, ContractorRich.dialogLinesData.dialogLines[0].speaker.speakerData, 1f);
            npc.possiblesSentences.Add(ContractsData.Term("NPC/Contractor_Hello", "Contracts!"));
            npc.TMPContractorNPCText = FirstScene.UI("Sentence", root.transform).AddComponent<TextMeshProUGUI>();
            npc.animator = root.AddComponent<Animator>();
            root.SetActive(true);
            return npc;
        }

        /// <summary>A quest dialog of one line, told once the player holds more than minGold gold, until it is read (a check quest).</summary>
        public static QuestDialogData GoldQuestDialog(string name, CharacterDialogData speaker, string line, int minGold)
        {
            QuestDialogData dialog = WorldDialogs.Dialog<QuestDialogData>(name, speaker, line);
            CheckQuestContractData quest = ScriptableObject.CreateInstance<CheckQuestContractData>();
            quest.name = name + "_Gold";
            CollectibleCheck gold = new CollectibleCheck { collectibleType = CollectibleType.GOLD };
            gold.collectibleCountCheck.checkType = FloatValueCheck.ECheckType.SUPERIOR;
            gold.collectibleCountCheck.wantedCount = minGold + 1;
            quest.toCheck.Add(gold);
            // Once read it is no longer chosen: its NPC would refuse to tell it again and say nothing.
            quest.toCheck.Add(new DialogReadCheck { dialogData = dialog, isRead = false });
            dialog.conditionsQuestsContainer.questsData.Add(quest);
            return dialog;
        }

        /// <summary>
        /// A quest dialog of one line, told once all its checks hold: a run tried, the spot's quest
        /// dialog read, itself not read yet, and as a group the player's life at least half, a weapon held, charges of anima fewer
        /// than ten, the global flags it names (none), the date in the year, the renovator's
        /// default item in place and the soul counter running.
        /// </summary>
        public static QuestDialogData CheckedQuestDialog(string name, CharacterDialogData speaker, string line)
        {
            QuestDialogData dialog = WorldDialogs.Dialog<QuestDialogData>(name, speaker, line);
            CheckQuestContractData quest = ScriptableObject.CreateInstance<CheckQuestContractData>();
            quest.name = name + "_Checks";
            ContractsData.Set(quest, "guid", quest.name);
            NbRunTriedCheck runs = new NbRunTriedCheck();
            runs.nbRunCheck.checkType = IntValueCheck.ECheckType.SUPERIOR_OR_EQUALS;
            quest.toCheck.Add(runs);
            quest.toCheck.Add(new DialogReadCheck { dialogData = AllHeard });
            quest.toCheck.Add(new DialogReadCheck { dialogData = dialog, isRead = false });
            CheckGroup player = new CheckGroup();
            PlayerHealthCheck life = new PlayerHealthCheck();
            life.lifeValueCheck.checkType = FloatValueCheck.ECheckType.SUPERIOR;
            life.lifeValueCheck.wantedCount = 0.5f;
            player.toCheck.Add(life);
            player.toCheck.Add(new PlayerWeaponCheck());
            AnimaCheck anima = new AnimaCheck();
            anima.animaCountCheck.checkType = FloatValueCheck.ECheckType.INFERIOR;
            anima.animaCountCheck.wantedCount = 10f;
            player.toCheck.Add(anima);
            player.toCheck.Add(new GlobalFlagCheck());
            player.toCheck.Add(new BetweenDateCheck { startPeriodDay = 1, startPeriodMonth = 1, endPeriodDay = 31, endPeriodMonth = 12 });
            RenovatorDataActiveCheck renovation = new RenovatorDataActiveCheck();
            renovation.renovatorDatas.Add(ContractsData.DefaultRenovation);
            player.toCheck.Add(renovation);
            player.toCheck.Add(new SoulCounterCheck { checkState = true, wantedState = SoulCounterManager.EState.RUNNING });
            quest.toCheck.Add(player);
            dialog.conditionsQuestsContainer.questsData.Add(quest);
            return dialog;
        }

        /// <summary>A quest dialog of one line, unlocked by a dialog read once every dialog of chatter is read.</summary>
        public static QuestDialogData AfterAllRead(string name, CharacterDialogData speaker, string line, params DialogData[] chatter)
        {
            QuestDialogData dialog = WorldDialogs.Dialog<QuestDialogData>(name, speaker, line);
            dialog.unlockQuestsContainer.questsData.Add(ReadQuest(name + "_AllRead", chatter));
            return dialog;
        }

        /// <summary>A quest done by a dialog read once every dialog of chatter is read.</summary>
        private static EventBasedQuestContractData ReadQuest(string name, params DialogData[] chatter)
        {
            RandomList list = ScriptableObject.CreateInstance<RandomList>();
            foreach (DialogData read in chatter)
            {
                list.allAssets.allAssets.Add(new DialogDataAndWeight { item = read });
            }
            DialogReadGameRunEventFilterData filter = ScriptableObject.CreateInstance<DialogReadGameRunEventFilterData>();
            filter.checkDialogRandomList.randomLists.Add(list);
            EventBasedQuestContractData quest = ScriptableObject.CreateInstance<EventBasedQuestContractData>();
            quest.name = name;
            ContractsData.Set(quest, "limitNumber", 1);
            quest.EventsToListen.Add(new GameRunEventToListen { eventName = nameof(DialogReadGameRunEvent), filters = { filter } });
            return quest;
        }

        /// <summary>A weighted list of one-line dialogs of the speaker, one each line, as much weight each.</summary>
        private static RandomList Chatter(CharacterDialogData speaker, DialogData.EDialogFormat format, params string[] lines)
        {
            RandomList list = ScriptableObject.CreateInstance<RandomList>();
            list.name = speaker.name + "_Chatter";
            foreach (string line in lines)
            {
                // A bubble prints its line's term only: each line is a term of its own words.
                SelectableDialogData dialog = WorldDialogs.Dialog<SelectableDialogData>(speaker.name + "_" + line, speaker, ContractsData.Term(line, line));
                dialog.dialogFormat = format;
                dialog.toSpawnOnSlot = new MagicAsset(SpotNpcKey);
                list.allAssets.allAssets.Add(new DialogDataAndWeight { item = dialog });
            }
            return list;
        }

        /// <summary>A spot's data: it may show one of dialogs, each placing the spot NPC prefab.</summary>
        private static NPCSpotData SpotData(string name, params SelectableDialogData[] dialogs)
        {
            NPCSpotData data = ScriptableObject.CreateInstance<NPCSpotData>();
            data.name = name;
            ContractsData.Set(data, "guid", data.name);
            data.chanceToDisplayNothing = 0f;
            foreach (SelectableDialogData dialog in dialogs)
            {
                dialog.toSpawnOnSlot = new MagicAsset(SpotNpcKey);
                data.authorizedDialogs.Add(dialog);
            }
            return data;
        }

        /// <summary>A spot at the position that places the spot NPC with the dialog it chose, or hands it to target, an NPC standing there.</summary>
        public static NPCSpotBehavior Spot(Vector3 position, NPCSpotData data, GameObject target = null)
        {
            return SpotOf<NPCSpotBehavior>("NPCSpot", position, data, target);
        }

        /// <summary>The gift spot at the position: it leaves its soul bag there once its quest is done.</summary>
        public static BasicObjectSpotBehavior Gift(Vector3 position)
        {
            return SpotOf<BasicObjectSpotBehavior>("GiftSpot", position, GiftSpot, null);
        }

        private static T SpotOf<T>(string name, Vector3 position, ObjectSpotData data, GameObject target) where T : Component
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            T spot = root.AddComponent<T>();
            ContractsData.Set(spot, "data", data);
            ContractsData.Set(spot, "targetNPC", target);
            root.SetActive(true);
            return spot;
        }

        /// <summary>
        /// The keeper: it tells what its spot hands it when the player interacts with it, and once
        /// all is read, its chatter when the player stays near it.
        /// </summary>
        public static NPCDialogManagerBehaviour Keeper(Vector3 position)
        {
            NPCDialogManagerBehaviour npc = WorldDialogs.TalkingNpc("Keeper", position, NPCDialogManagerBehaviour.ActivationType.InputListener);
            npc.enumerator = Zone(npc.gameObject);
            npc.overStayRLDialogs.randomL = KeeperChatter;
            npc.gameObject.SetActive(true);
            Spot(position, KeeperSpot, npc.gameObject);
            return npc;
        }

        private static CollidingEnumerator Zone(GameObject root, float width = 6f)
        {
            BoxCollider2D zone = root.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(width, 4f);
            CollidingEnumerator enumerator = root.AddComponent<CollidingEnumerator>();
            enumerator.zone = zone;
            enumerator.controllerTypes.Add("Player");
            return enumerator;
        }

        /// <summary>
        /// An NPC that tells what its spot hands it in bubbles over it while the player stands in
        /// its zone, each bubble shown for bubbleSeconds (Validate skips one), then once all is
        /// read, its chatter; opening a dialog makes its bubbles last twice as long.
        /// </summary>
        public static NPCDialogManagerBehaviour BubbleNpc(Vector3 position, NPCSpotData spot, float bubbleSeconds)
        {
            NPCDialogManagerBehaviour npc = WorldDialogs.TalkingNpc("BubbleNpc", Vector3.zero, NPCDialogManagerBehaviour.ActivationType.CollidingEnumerator);
            GameObject root = npc.gameObject;
            root.transform.position = position;
            npc.enumerator = Zone(root);
            npc.closeOnLeaveActivation = true;
            npc.overStayRLDialogs.randomL = BubbleChatter;
            OverrideBubbleTimerForDialogAction longer = ScriptableObject.CreateInstance<OverrideBubbleTimerForDialogAction>();
            longer.behavior = OverrideBubbleTimerForDialogAction.EBehavior.ALL_BUBBLES;
            longer.overrideTimer = 2f * bubbleSeconds;
            npc.openDialogActions = new GameAction[] { longer };
            Bubbles(npc, spot.authorizedDialogs[0].dialogLinesData.dialogLines[0].speaker.speakerData, bubbleSeconds);
            root.SetActive(true);
            Spot(position, spot, root);
            return npc;
        }

        /// <summary>
        /// The tutorial NPC of the run's first room, whose zone starts it: it greets in bubbles,
        /// then while the player stays, tells a line once the player jumps, once the player dashes
        /// and once the player has waited waitSeconds; the player's reaching the exit zone ends it
        /// and the NPC leaves.
        /// </summary>
        public static ProofOfConceptDialogBehavior Tutorial(Transform room, Vector3 position, Vector3 exit, float waitSeconds)
        {
            CharacterDialogData guide = WorldDialogs.Speaker("Guide");
            NPCDialogManagerBehaviour npc = WorldDialogs.TalkingNpc("TutorialNpc", Vector3.zero, NPCDialogManagerBehaviour.ActivationType.CollidingEnumerator);
            GameObject root = npc.gameObject;
            root.transform.SetParent(room, false);
            root.transform.position = position;
            npc.enumerator = Zone(root, 12f);
            Bubbles(npc, guide, 1f);

            ProofOfConceptDialogBehaviorData data = ScriptableObject.CreateInstance<ProofOfConceptDialogBehaviorData>();
            data.endBehavior = ProofOfConceptDialogBehaviorData.EEndBehavior.COLLIDER;
            data.baseDialog = TutorialLine(guide, ContractsData.Term("Tuto/Hello", "Hello! Try a jump and a dash."));
            ProofOfConceptDialogBehaviorData.ExerciceDialogList steps = new ProofOfConceptDialogBehaviorData.ExerciceDialogList();
            ProofOfConceptDialogBehaviorData.InputExerciceDialog jumped = new ProofOfConceptDialogBehaviorData.InputExerciceDialog { dialog = TutorialLine(guide, ContractsData.Term("Tuto/Jumped", "Nice jump!")), timerAfterDialogToEnable = 0.5f };
            jumped.listenedInputs.Add(DA_InputType.Jump);
            EventBasedQuestContractData dash = ScriptableObject.CreateInstance<EventBasedQuestContractData>();
            dash.name = "Tuto_Dash";
            ContractsData.Set(dash, "limitNumber", 1);
            dash.EventsToListen.Add(new GameRunEventToListen { eventName = nameof(OnDashStartGameRunEvent) });
            steps.exerciceDialogs.Add(jumped);
            steps.exerciceDialogs.Add(new ProofOfConceptDialogBehaviorData.QuestExerciceDialog { dialog = TutorialLine(guide, ContractsData.Term("Tuto/Dashed", "Nice dash!")), questToFullfill = dash, timerAfterDialogToEnable = 0.5f });
            steps.exerciceDialogs.Add(new ProofOfConceptDialogBehaviorData.TimerExerciceDialog { dialog = TutorialLine(guide, ContractsData.Term("Tuto/Waiting", "Take your time.")), waitTimeToDisplay = waitSeconds });
            foreach (ProofOfConceptDialogBehaviorData.ExerciceDialog step in steps.exerciceDialogs)
            {
                step.dialogType = ProofOfConceptDialogBehaviorData.ExerciceDialog.EDialogType.ONE_DIALOG;
            }
            data.duringExercicesDialogs.Add(steps);

            ProofOfConceptDialogBehavior tutorial = root.AddComponent<ProofOfConceptDialogBehavior>();
            tutorial.data = data;
            tutorial.dialogManagerBehavior = npc;
            GameObject exitZone = new GameObject("TutorialExit");
            exitZone.transform.SetParent(root.transform, false);
            exitZone.transform.position = exit;
            tutorial.exitCollider = Zone(exitZone);
            root.SetActive(true);
            return tutorial;
        }

        private static DialogData TutorialLine(CharacterDialogData guide, string line)
        {
            DialogData dialog = WorldDialogs.Dialog<DialogData>(line.Replace('/', '_'), guide, line);
            dialog.dialogFormat = DialogData.EDialogFormat.Bubble;
            return dialog;
        }

        /// <summary>The NPC's bubbles: the speaker's shown over it, each for bubbleSeconds.</summary>
        private static void Bubbles(NPCDialogManagerBehaviour npc, CharacterDialogData speaker, float bubbleSeconds)
        {
            GameObject root = npc.gameObject;
            BubbleDialogBehaviour bubbles = root.AddComponent<BubbleDialogBehaviour>();
            bubbles.dialogManager = npc;
            bubbles.bubblePrefab = new MagicAsset(BubbleKey);
            bubbles.bubblesHolder = FirstScene.UI("Bubbles", root.transform, typeof(Canvas));
            bubbles.defaultBubbleDuration = bubbleSeconds;
            bubbles.delayBeforeCloseDialog = bubbleSeconds;
            bubbles.onOpenBubbleAction = new GameAction[0];
            bubbles.speakersPositions.Add(new BubbleDialogBehaviour.SpeakerPosition { speakerData = speaker, position = root.transform });
            npc.bubbleDialogBehaviour = bubbles;
        }

        private static GameObject Bubble()
        {
            GameObject go = FirstScene.UI("DialogBubble", null);
            BubbleDialogUI bubble = go.AddComponent<BubbleDialogUI>();
            bubble.myRectTransform = (RectTransform)go.transform;
            bubble.bubbleVisualTransform = (RectTransform)FirstScene.UI("Visual", go.transform).transform;
            bubble.bubbleTransform = (RectTransform)FirstScene.UI("Bubble", bubble.bubbleVisualTransform).transform;
            bubble.textTransform = (RectTransform)FirstScene.Text("Text", bubble.bubbleTransform).transform;
            bubble.dialogText = bubble.textTransform.gameObject.AddComponent<Localize>();
            bubble.skipButton = FirstScene.UI("Skip", go.transform);
            bubble.appendice = (RectTransform)FirstScene.UI("Appendice", bubble.bubbleVisualTransform).transform;
            return go;
        }
    }
}
