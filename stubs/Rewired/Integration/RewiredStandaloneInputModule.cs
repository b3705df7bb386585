// Stand-in for Rewired: the UI input module that moves the event system's selection with player 0's UI axes and submits the selected control.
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
            Selectable current = selected ? selected.GetComponent<Selectable>() : null;
            if (current != null)
            {
                Selectable next = null;
                if (vertical > 0.5f && lastVertical <= 0.5f) next = current.FindSelectableOnUp();
                else if (vertical < -0.5f && lastVertical >= -0.5f) next = current.FindSelectableOnDown();
                else if (horizontal > 0.5f && lastHorizontal <= 0.5f) next = current.FindSelectableOnRight();
                else if (horizontal < -0.5f && lastHorizontal >= -0.5f) next = current.FindSelectableOnLeft();
                if (next != null)
                {
                    next.Select();
                }
                else if (ActionDown(player, submitButton) && current.IsInteractable())
                {
                    if (current is Button button) button.Press();
                    else if (current is Toggle toggle) toggle.isOn = !toggle.isOn;
                }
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
