using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>
    /// Shows the glyph of an action for the device player 0 plays with: the keyboard glyph while
    /// a keyboard is assigned, the gamepad glyph otherwise.
    /// </summary>
    public class ChangeImgDependingOnDevice : MonoBehaviour
    {
        public int actionNeeded;
        public Image image;
        public Sprite keyboardGlyph;
        public Sprite gamepadGlyph;

        protected bool isForceUpdate = true;

        private bool lastWasKeyboard;

        public virtual int ActionNeeded { get => actionNeeded; set => actionNeeded = value; }

        /// <summary>Whether the glyph shown stays when the device has none.</summary>
        protected virtual bool ShouldShowOldInput()
        {
            return true;
        }

        protected virtual bool NeedToDisplayGlyph(Player p)
        {
            return isForceUpdate || p.controllers.hasKeyboard != lastWasKeyboard;
        }

        private void Update()
        {
            Player player = ReInput.players.GetPlayer(0);
            if (player == null || image == null || !NeedToDisplayGlyph(player))
                return;
            isForceUpdate = false;
            lastWasKeyboard = player.controllers.hasKeyboard;
            Sprite glyph = lastWasKeyboard ? keyboardGlyph : gamepadGlyph;
            if (glyph != null)
            {
                image.sprite = glyph;
                image.enabled = true;
            }
            else if (!ShouldShowOldInput())
            {
                image.enabled = false;
            }
        }
    }
}
