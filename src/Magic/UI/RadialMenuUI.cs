using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>
    /// A ring of buttons chosen by direction. While shown, the arrow turns to the direction that
    /// GetArrowDirection reads and selects the active button whose slice holds it; validating pushes
    /// the selected button and closes the menu, cancelling closes it.
    /// </summary>
    public abstract class RadialMenuUI : UIModule, IOnUpdate
    {
        public List<RadialMenuButton> buttons = new List<RadialMenuButton>();
        public Transform arrow;
        public TMP_Text centralText;

        protected int currentSelectedButtonIndex = -1;

        public override void DisplayUI(bool instant = true)
        {
            base.DisplayUI(instant);
            currentSelectedButtonIndex = -1;
            if (buttons.Count > 0 && buttons[0].gameObject.activeSelf)
                SelectButton(0);
        }

        public void OnUpdate()
        {
            if (!IsDisplay)
                return;

            float angle = 0f;
            if (GetArrowDirection(ref angle))
            {
                if (angle < 0f)
                    angle += 360f;
                arrow.localEulerAngles = new Vector3(0f, 0f, angle);

                for (int i = 0; i < buttons.Count; i++)
                {
                    Vector2 bounds = buttons[i].angleBounds;
                    if (buttons[i].gameObject.activeSelf && angle >= bounds.x && angle < bounds.y)
                    {
                        SelectButton(i);
                        break;
                    }
                }
            }

            if (IsPushingValidate() && currentSelectedButtonIndex >= 0)
                PushButton(currentSelectedButtonIndex);
            else if (IsPushingCancel())
                HideUI();
        }

        /// <summary>Reads the direction pointed at; false when nothing is pointed at.</summary>
        protected abstract bool GetArrowDirection(ref float angleDirection);

        protected abstract bool IsPushingValidate();

        protected abstract bool IsPushingCancel();

        protected virtual void SelectButton(int buttonIndex)
        {
            currentSelectedButtonIndex = buttonIndex;
            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i].selectionImage != null)
                    buttons[i].selectionImage.enabled = i == buttonIndex;
            }
        }

        protected virtual void PushButton(int buttonIndex)
        {
            HideUI();
        }
    }
}
