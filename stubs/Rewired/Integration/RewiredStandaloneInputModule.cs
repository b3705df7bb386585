// Stand-in for Rewired: the UI input module that sends player 0's UI axes to the selected control as moves and submits it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public string horizontalAxis = "UIHorizontal";
        public string verticalAxis = "UIVertical";
        public string submitButton = "UIValidate";

        private float lastHorizontal;
        private float lastVertical;

        private void Update()
        {
            EventSystem eventSystem = EventSystem.current;
            Player player = ReInput.players.GetPlayer(0);
            if (eventSystem == null || player == null)
            {
                return;
            }

            float horizontal = Axis(player, horizontalAxis);
            float vertical = Axis(player, verticalAxis);
            GameObject selected = eventSystem.currentSelectedGameObject;
            MoveDirection direction = MoveDirection.None;
            // A move is sent only on the frame an axis crosses 0.5 or -0.5, with none of the
            // hold-to-repeat that Unity's and Rewired's input modules have.
            if (vertical > 0.5f && lastVertical <= 0.5f) direction = MoveDirection.Up;
            else if (vertical < -0.5f && lastVertical >= -0.5f) direction = MoveDirection.Down;
            else if (horizontal > 0.5f && lastHorizontal <= 0.5f) direction = MoveDirection.Right;
            else if (horizontal < -0.5f && lastHorizontal >= -0.5f) direction = MoveDirection.Left;
            Selectable current = selected ? selected.GetComponent<Selectable>() : null;
            if (direction != MoveDirection.None)
            {
                AxisEventData move = new AxisEventData(eventSystem) { moveDir = direction };
                foreach (IMoveHandler handler in EventSystem.Handlers<IMoveHandler>(selected))
                {
                    handler.OnMove(move);
                }
            }
            else if (current != null && ActionDown(player, submitButton) && current.IsInteractable())
            {
                // Presses the Button or flips the Toggle directly, where Unity's module sends a
                // submit event that any ISubmitHandler on the selection would receive.
                if (current is Button button) button.Press();
                else if (current is Toggle toggle) toggle.isOn = !toggle.isOn;
            }
            lastHorizontal = horizontal;
            lastVertical = vertical;
        }

        private static float Axis(Player player, string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            return action == null ? 0f : player.GetAxis(action.id);
        }

        private static bool ActionDown(Player player, string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            return action != null && player.GetButtonDown(action.id);
        }
    }
}
