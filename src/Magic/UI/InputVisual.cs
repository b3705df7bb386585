using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>
    /// How the input prompts are shown; with None the input prompt modules stay hidden. Glyphs
    /// refresh when the mode changes.
    /// </summary>
    public class InputVisual : SingletonMagic<InputVisual>
    {
        public enum InputVisualDisplay
        {
            Default,
            None
        }

        public InputVisualDisplay DisplayType = InputVisualDisplay.Default;

        /// <summary>Moves on to the next display mode, back to the first after the last.</summary>
        public void SwitchBetweenDisplayMode()
        {
            InputVisualDisplay[] modes = (InputVisualDisplay[])System.Enum.GetValues(typeof(InputVisualDisplay));
            DisplayType = modes[(Array.IndexOf(modes, DisplayType) + 1) % modes.Length];
        }
    }
}
