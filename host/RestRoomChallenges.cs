using Magic.Gameplay.GameRunEvents;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The run's challenges: the rest room's check of the world just played (money collected in it
    /// pays a bonus), and the rest room's race, a challenge GPE that runs from its start line to
    /// its finish line and pays on success.
    /// </summary>
    public static class RestRoomChallenges
    {
        public const int CollectorBonus = 25;
        public const int RaceReward = 30;
        public const float RaceTime = 10f;
        public const float RaceStartX = -9f;
        public const float RaceEndX = -15f;

        private static BreakroomChallengeData collector;

        /// <summary>
        /// A world in which money was collected pays its bonus at the rest room's check; the count
        /// starts again for the next world. Saved with the run, so held by the save database.
        /// </summary>
        public static BreakroomChallengeData Collector()
        {
            if (collector == null)
            {
                collector = ScriptableObject.CreateInstance<BreakroomChallengeData>();
                collector.name = "Collector";
                BreakroomChallengeData.WorldEventToListen collected = new BreakroomChallengeData.WorldEventToListen { eventName = nameof(CurrencyCollectedGameRunEvent), resetOnCheck = true };
                collected.completionActions.Add(PickChoice.Gain(CollectorBonus));
                collector.eventsToListen.Add(collected);
            }
            if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(collector))
            {
                ScriptableSaveDatabase.Instance.savedObjects.Add(collector);
            }
            return collector;
        }

        /// <summary>The race: started by crossing its start line, won by crossing its finish line while it runs; its door closes behind.</summary>
        public static ChallengeGPE Race(Transform room)
        {
            GameObject root = new GameObject("ChallengeRace");
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.transform.position = new Vector3(RaceStartX, 0f, 0f);
            root.AddComponent<MagicCustomController>();
            ChallengeGPE race = root.AddComponent<ChallengeGPE>();
            race.data = ScriptableObject.CreateInstance<ChallengeGPEData>();
            race.data.startType = ChallengeGPEData.EStartType.TRIGGER;
            race.data.endType = ChallengeGPEData.EEndType.TRIGGER;
            race.data.waitTimeToLaunch = 0f;
            race.data.successLocKey.Add(ContractsData.Term("Challenge/Race/Won", "Well run"));
            race.data.possibleRewards.randomL = ScriptableObject.CreateInstance<RandomList>();
            race.data.onSucceedChallenge.Add(PickChoice.Gain(RaceReward));
            // Run before its time is out, the race shows its timer.
            TimerQuestContractData timer = ScriptableObject.CreateInstance<TimerQuestContractData>();
            timer.timeBehavior = GameRunManager.TimeAction.EBehavior.FROM_REGISTRATION;
            timer.time = RaceTime;
            race.data.hasBeforeQuest = true;
            race.data.beforeQuest = timer;
            race.startCollider = Line("Start", root.transform, RaceStartX);
            race.endCollider = Line("End", root.transform, RaceEndX);
            race.eventRoomDoor = new GameObject("Door");
            race.eventRoomDoor.transform.SetParent(root.transform, false);
            race.challengeUI = Panel(root.transform);
            root.SetActive(true);
            return race;
        }

        private static CollidingEnumerator Line(string name, Transform parent, float x)
        {
            GameObject line = new GameObject(name);
            line.transform.SetParent(parent, false);
            line.transform.position = new Vector3(x, 0f, 0f);
            BoxCollider2D zone = line.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(0.5f, 4f);
            zone.offset = new Vector2(0f, 2f);
            CollidingEnumerator enumerator = line.AddComponent<CollidingEnumerator>();
            enumerator.zone = zone;
            enumerator.controllerTypes.Add("Player");
            return enumerator;
        }

        /// <summary>The race's panel over it: the go and the result.</summary>
        private static ChallengeGPEUI Panel(Transform parent)
        {
            ChallengeGPEUI ui = FirstScene.Module<ChallengeGPEUI>("ChallengeUI", parent);
            ui.goPart = FirstScene.UI("Go", ui.transform);
            ui.goCanvasGroup = ui.goPart.AddComponent<CanvasGroup>();
            ui.endChallengePart = FirstScene.UI("End", ui.transform);
            ui.endChallengeCanvasGroup = ui.endChallengePart.AddComponent<CanvasGroup>();
            ui.endChallengeTitle = FirstScene.Text("EndTitle", ui.endChallengePart.transform);
            ui.endChallengeDesc = FirstScene.Text("EndDesc", ui.endChallengePart.transform);
            ui.timerUI = FirstScene.UI("Timer", ui.transform).AddComponent<TimerUI>();
            ui.timerUI.timerText = FirstScene.Text("RaceTime", ui.timerUI.transform);
            ui.timerUI.milliTimerText = FirstScene.Text("RaceMilli", ui.timerUI.transform);
            return ui;
        }
    }
}
