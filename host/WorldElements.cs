using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay.GameRunEvents.Actions;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level room's elements as its scene holds them: a lever whose press sends its lever event,
    /// the door whose lock listens for that lever, a timed door, a zip line; and the run manager the room's
    /// events go through, when the first scene has none.
    /// </summary>
    public static class WorldElements
    {
        /// <summary>The room's managers that are not there yet.</summary>
        public static void EnsureManagers()
        {
            if (GameRunManager.singleton == null)
            {
                new GameObject("GameRunManager").AddComponent<GameRunManager>();
            }
        }

        /// <summary>A controller object at the position, with an interaction point of the given input.</summary>
        public static InputListener Interactable(string name, Vector3 position, int inputType = DA_InputType.Interact)
        {
            GameObject root = new GameObject(name);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            GameObject zone = new GameObject("InputListener");
            zone.transform.SetParent(root.transform, false);
            InputListener listener = zone.AddComponent<InputListener>();
            listener.inputType = inputType;
            listener.inputIcon = new GameObject("InputIcon");
            listener.inputIcon.transform.SetParent(zone.transform, false);
            listener.inputIcon.SetActive(false);
            return listener;
        }

        /// <summary>A lever that sends the lever event numbered leverNumber when pressed.</summary>
        public static LeverBehaviour Lever(Vector3 position, int leverNumber)
        {
            InputListener listener = Interactable("Lever", position);
            InputListenerTrigger trigger = listener.gameObject.AddComponent<InputListenerTrigger>();
            trigger.inputListerner = listener;
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            LeverBehaviour lever = root.AddComponent<LeverBehaviour>();
            lever.input = trigger;
            SendGameRunEventAction send = ScriptableObject.CreateInstance<SendGameRunEventAction>();
            send.creator = ScriptableObject.CreateInstance<ActivateLeverGameRunEventCreator>();
            send.eventValue = leverNumber;
            lever.toDoOnActivate = new GameAction[] { send };
            root.SetActive(true);
            return lever;
        }

        /// <summary>A door with one lock, opened by the lever numbered leverNumber: its leaf blocks the way until then.</summary>
        public static KeyDoorBehaviour KeyDoor(Vector3 position, int leverNumber)
        {
            InputListener listener = Interactable("KeyDoor", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            BoxCollider2D passage = root.AddComponent<BoxCollider2D>();
            passage.size = new Vector2(2f, 3f);
            passage.isTrigger = true;
            KeyDoorBehaviour door = root.AddComponent<KeyDoorBehaviour>();
            door.inputListener = listener;
            door.col = passage;
            ActivateLeverGameRunEventFilter filter = ScriptableObject.CreateInstance<ActivateLeverGameRunEventFilter>();
            filter.leverNumber = leverNumber;
            door.locks = new List<KeyDoorBehaviour.DoorLock>
            {
                new KeyDoorBehaviour.DoorLock { eventToListen = new List<string> { nameof(ActivateLeverGameRunEvent) }, filter = filter },
            };
            LeverDoorBehavior leaf = WorldMore.Child("Leaf", root).AddComponent<LeverDoorBehavior>();
            BoxCollider2D shut = leaf.gameObject.AddComponent<BoxCollider2D>();
            shut.size = new Vector2(1f, 3f);
            shut.offset = new Vector2(0f, 1.5f);
            leaf.doorCollider = shut;
            door.toDoOnOpen = new GameAction[] { ScriptableObject.CreateInstance<OpenDoorAction>() };
            root.SetActive(true);
            return door;
        }

        public static TimedDoorBehaviour TimedDoor(Vector3 position, float open, float closed, bool startingState)
        {
            GameObject root = new GameObject("TimedDoor");
            root.transform.position = position;
            root.SetActive(false);
            root.AddComponent<MagicCustomController>();
            TimedDoorBehaviour door = root.AddComponent<TimedDoorBehaviour>();
            door.doorCollider = root.AddComponent<BoxCollider2D>();
            door.doorSprite = root.AddComponent<SpriteRenderer>();
            door.timeStaysOpen = open;
            door.timeStaysClosed = closed;
            door.startingState = startingState;
            root.SetActive(true);
            return door;
        }

        /// <summary>A zip line from its starting point up to its end point, which the player rides holding up; its cable between them.</summary>
        public static GPEZipLineHandler ZipLine(Vector3 bottom, Vector3 top)
        {
            GameObject root = WorldMore.Controller("ZipLine", bottom, null);
            GameObject end = WorldMore.Child("ZipLineEnd", root);
            end.transform.position = top;
            GPEZipLineHandler zipLine = root.AddComponent<GPEZipLineHandler>();
            zipLine.zipLineData = ScriptableObject.CreateInstance<GPEZipLineHandlerData>();
            zipLine.isStartingPoint = true;
            zipLine.linkedPoint = end;
            WorldVisuals.Cable(root, end.transform);
            root.SetActive(true);
            return zipLine;
        }

        /// <summary>A hook point: the trigger that the player's hook manager hooks to when the player jumps into it.</summary>
        public static BoxCollider2D HookPoint(Vector3 position)
        {
            GameObject root = new GameObject("HookPoint") { tag = "Hook" };
            root.transform.position = position;
            BoxCollider2D trigger = root.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            return trigger;
        }
    }
}
