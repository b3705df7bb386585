using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The elevator at the end of a floor, as a room scene holds it: the interaction point, the
    /// elevator's animator whose digging clip ends with the level-transition event, the fake
    /// player's double and its way in, the camera lock, and the floor-choice menu with its cards.
    /// </summary>
    public static class RunFlowElevator
    {
        public const string DiggingState = "Digging";
        public const float DiggingLength = 1f;

        public static LevelTransitionBehaviour Build(Transform room, Vector3 position)
        {
            GameObject root = new GameObject("Elevator");
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.transform.position = position;
            MagicCustomController controller = root.AddComponent<MagicCustomController>();
            LevelTransitionBehaviour elevator = root.AddComponent<LevelTransitionBehaviour>();
            elevator.controller = controller;
            elevator.transitionType = LevelTransitionBehaviour.TransitionType.NextSubLevel;
            elevator.ElevatorAnimDiggingToPlay = DiggingState;

            InputListener listener = Child("InputListener", root).AddComponent<InputListener>();
            listener.inputIcon = Child("InputIcon", listener.gameObject);
            elevator.listerner = listener;
            elevator.inputListener = listener;

            GameObject visual = Child("Visual", root);
            elevator.animCtrl = Animated(visual, new AnimationClip { name = DiggingState, length = DiggingLength });
            visual.AddComponent<LevelTransitionEventHandler>().levelTransition = elevator;
            AttackAnimation digging = visual.AddComponent<AttackAnimation>();
            digging.animator = elevator.animCtrl.animator;
            digging.stateName = DiggingState;
            digging.endEvent = nameof(LevelTransitionEventHandler.LevelTransition);

            elevator.fakePlayer = Child("FakePlayer", root);
            elevator.fakePlayerAnimCtrl = Animated(elevator.fakePlayer);
            elevator.fakePlayer.SetActive(false);
            elevator.endPositionBeforeElevator = Child("EndPositionBeforeElevator", root, new Vector3(-1f, 0f, 0f));
            elevator.endPositionInElevator = Child("EndPositionInElevator", root, new Vector3(0f, 0.5f, 0f));
            elevator.bookPosition = Child("BookPosition", root, new Vector3(-0.5f, 1f, 0f));
            elevator.fakeBook = Child("FakeBook", root);
            elevator.fakeBook.SetActive(false);
            elevator.mask = Child("Mask", root);
            elevator.mask.SetActive(false);
            elevator.influenceTarget = Child("CameraLock", root).AddComponent<LockCameraActivable>();
            elevator.selectChunkUI = Menu(room);
            root.SetActive(true);
            return elevator;
        }

        /// <summary>The floor-choice menu on the room's canvas: three cards, one above the other.</summary>
        private static ElevatorLevelSelectionUI Menu(Transform room)
        {
            GameObject canvas = FirstScene.UI("ElevatorCanvas", room, typeof(Canvas));
            GameObject root = FirstScene.UI("ElevatorLevelSelectionUI", canvas.transform, typeof(Animator));
            root.SetActive(false);
            ElevatorLevelSelectionUI menu = root.AddComponent<ElevatorLevelSelectionUI>();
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
                card.title = FirstScene.UI("Title", cardObject.transform).AddComponent<Localize>();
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
