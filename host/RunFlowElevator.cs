using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The elevators a room scene holds. The one at the end of a floor: the interaction point, the
    /// elevator's animator whose digging clip ends with the level-transition event, the fake
    /// player's double and its way in, the camera lock, and the floor-choice menu with its cards.
    /// The one the player arrives by: on the spawned player's emerging trigger its clip starts the
    /// level (shows the double), and the double's clip ends by spawning the real player.
    /// </summary>
    public static class RunFlowElevator
    {
        public const string DiggingState = "Digging";
        public const string CancelState = "Cancel";
        public const float DiggingLength = 1f;
        public const string EmergingState = "StartEmerging";
        public const string PlayerEmergingState = "PlayerEmerging";
        public const float EmergingLength = 0.5f;

        public static LevelTransitionBehaviour Build(Transform room, Vector3 position)
        {
            LevelTransitionBehaviour elevator = Digging("Elevator", room, position, LevelTransitionBehaviour.TransitionType.NextSubLevel);
            ElevatorLevelSelectionUI menu = Menu<ElevatorLevelSelectionUI>(room);
            // A marker per floor of the world's five: the next one, the cleared ones and the boss's.
            menu.chunkLevels = new ElevatorChunkLevelUI[5];
            for (int i = 0; i < menu.chunkLevels.Length; i++)
            {
                menu.chunkLevels[i] = DeathAndBoss.Filled(FirstScene.UI("ChunkLevel" + i, menu.transform).AddComponent<ElevatorChunkLevelUI>());
            }
            elevator.selectChunkUI = menu;
            elevator.gameObject.SetActive(true);
            return elevator;
        }

        /// <summary>An elevator whose digging clip's end makes the level transition.</summary>
        private static LevelTransitionBehaviour Digging(string name, Transform room, Vector3 position, LevelTransitionBehaviour.TransitionType type)
        {
            LevelTransitionBehaviour elevator = Elevator(name, room, position, type, new AnimationClip { name = DiggingState, length = DiggingLength });
            elevator.ElevatorAnimDiggingToPlay = DiggingState;
            AttackAnimation digging = elevator.animCtrl.gameObject.AddComponent<AttackAnimation>();
            digging.animator = elevator.animCtrl.animator;
            digging.stateName = DiggingState;
            digging.endEvent = nameof(LevelTransitionEventHandler.LevelTransition);
            return elevator;
        }

        /// <summary>
        /// The lobby's elevator to a world's boss, standing once a permanent upgrade has given it a
        /// boss: its menu offers the bosses, the card chosen takes the player to that boss's room.
        /// </summary>
        public static LevelTransitionBehaviour BuildBoss(Transform room, Vector3 position)
        {
            LevelTransitionBehaviour elevator = Digging("BossElevator", room, position, LevelTransitionBehaviour.TransitionType.Boss);
            elevator.bossSelectUI = Menu<BossElevatorSelectionUI>(room);
            elevator.gameObject.SetActive(true);
            return elevator;
        }

        /// <summary>
        /// The last elevator of the run, shown once its arena is won: the player's way in leads to
        /// the end video asset that it instantiates.
        /// </summary>
        public static LevelTransitionBehaviour BuildLast(Transform room, Vector3 position, GameObject endVideo)
        {
            LevelTransitionBehaviour elevator = Elevator("LastElevator", room, position, LevelTransitionBehaviour.TransitionType.Nathalie,
                new AnimationClip { name = DiggingState, length = DiggingLength });
            elevator.endVideo = endVideo;
            return elevator;
        }

        /// <summary>The elevator the player arrives by, tied to the room's player spawner.</summary>
        public static LevelTransitionBehaviour BuildArrival(Transform room, Vector3 position, BasicObjectSpawner spawner)
        {
            LevelTransitionBehaviour elevator = Elevator("ArrivalElevator", room, position, LevelTransitionBehaviour.TransitionType.Start,
                new AnimationClip { name = EmergingState, length = EmergingLength }, new AnimationClip { name = PlayerEmergingState, length = EmergingLength });
            elevator.playerspawner = spawner;
            elevator.PlayerAnimToPlay = PlayerEmergingState;
            UIStateAnimation emerging = elevator.animCtrl.gameObject.AddComponent<UIStateAnimation>();
            emerging.animator = elevator.animCtrl.animator;
            emerging.parameter = elevator.startEmergingAnimToPlay;
            emerging.state = EmergingState;
            emerging.length = EmergingLength;
            emerging.endEvent = nameof(LevelTransitionEventHandler.StartLevel);
            elevator.gameObject.SetActive(true);
            return elevator;
        }

        /// <summary>What every elevator holds; left inactive for the caller to finish.</summary>
        private static LevelTransitionBehaviour Elevator(string name, Transform room, Vector3 position, LevelTransitionBehaviour.TransitionType type,
            AnimationClip elevatorClip, AnimationClip playerClip = null)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.transform.position = position;
            MagicCustomController controller = root.AddComponent<MagicCustomController>();
            LevelTransitionBehaviour elevator = root.AddComponent<LevelTransitionBehaviour>();
            elevator.controller = controller;
            elevator.transitionType = type;

            InputListener listener = Child("InputListener", root).AddComponent<InputListener>();
            listener.inputIcon = Child("InputIcon", listener.gameObject);
            elevator.listerner = listener;
            elevator.inputListener = listener;

            GameObject visual = Child("Visual", root);
            elevator.animCtrl = Animated(visual, elevatorClip);
            visual.AddComponent<LevelTransitionEventHandler>().levelTransition = elevator;

            elevator.fakePlayer = Child("FakePlayer", root);
            elevator.fakePlayerAnimCtrl = Animated(elevator.fakePlayer, playerClip ?? new AnimationClip { name = CancelState, length = EmergingLength });
            elevator.fakePlayer.AddComponent<FakePlayer_LevelTransitionEventHandler>().levelTransition = elevator;
            // The double's way out of the elevator ends by giving the real player back.
            AttackAnimation playerOut = elevator.fakePlayer.AddComponent<AttackAnimation>();
            playerOut.animator = elevator.fakePlayerAnimCtrl.animator;
            playerOut.stateName = playerClip != null ? playerClip.name : CancelState;
            playerOut.endEvent = nameof(FakePlayer_LevelTransitionEventHandler.SpawnRealPlayer);
            elevator.fakePlayer.SetActive(false);
            elevator.endPositionBeforeElevator = Child("EndPositionBeforeElevator", root, new Vector3(-1f, 0f, 0f));
            elevator.endPositionInElevator = Child("EndPositionInElevator", root, new Vector3(0f, 0.5f, 0f));
            elevator.bookPosition = Child("BookPosition", root, new Vector3(-0.5f, 1f, 0f));
            elevator.fakeBook = Child("FakeBook", root);
            elevator.fakeBook.SetActive(false);
            elevator.mask = Child("Mask", root);
            elevator.mask.SetActive(false);
            elevator.influenceTarget = Child("CameraLock", root).AddComponent<LockCameraActivable>();
            elevator.onTransitionStart.Add(RunAchievements.Send<LevelTransitionGameRunEventCreator>());
            return elevator;
        }

        /// <summary>The floor- or world-choice menu on the room's canvas: three cards, one above the other.</summary>
        public static T Menu<T>(Transform room) where T : ElevatorSelectionUI
        {
            GameObject canvas = FirstScene.UI("ElevatorCanvas", room, typeof(Canvas));
            GameObject root = FirstScene.UI("ElevatorLevelSelectionUI", canvas.transform, typeof(Animator));
            root.SetActive(false);
            T menu = root.AddComponent<T>();
            menu.canvasGroup = root.GetComponent<CanvasGroup>();
            menu.fadeAnimator = root.GetComponent<Animator>();
            menu.availableCards = new ElevatorSelectionCardUI[3];
            Button[] buttons = new Button[menu.availableCards.Length];
            for (int i = 0; i < menu.availableCards.Length; i++)
            {
                GameObject cardObject = FirstScene.UI("Card" + i, root.transform, typeof(Animator));
                ElevatorSelectionCardUI card = cardObject.AddComponent<ElevatorSelectionCardUI>();
                card.animator = cardObject.GetComponent<Animator>();
                card.icon = FirstScene.UI("Icon", cardObject.transform).AddComponent<Image>();
                card.background = FirstScene.UI("Background", cardObject.transform).AddComponent<Image>();
                card.title = FirstScene.Text("Title", cardObject.transform).gameObject.AddComponent<Localize>();
                card.effectText = FirstScene.UI("Effect", cardObject.transform).AddComponent<Localize>();
                buttons[i] = cardObject.AddComponent<Button>();
                buttons[i].onClick.AddListener(card.OnClick);
                cardObject.AddComponent<RunFlowCardSelection>().card = card;
                menu.availableCards[i] = card;
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
                navigation.selectOnUp = i > 0 ? buttons[i - 1] : null;
                navigation.selectOnDown = i < buttons.Length - 1 ? buttons[i + 1] : null;
                buttons[i].navigation = navigation;
            }
            // Inactive until shown and again once hidden, as in the room: its Update reads cancel unchecked.
            menu.destroyDisableAfterTime = 0.01f;
            return menu;
        }

        private static ControllerAnimation Animated(GameObject go, params AnimationClip[] clips)
        {
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
            ControllerAnimation anim = go.AddComponent<ControllerAnimation>();
            anim.animator = animator;
            return anim;
        }

        private static GameObject Child(string name, GameObject parent, Vector3 localPosition = default)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = localPosition;
            return child;
        }
    }
}
