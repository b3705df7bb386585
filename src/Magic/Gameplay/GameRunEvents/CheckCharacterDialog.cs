/*
 * A serializable CheckList of CharacterDialogData entries, usable as a field.
 */
using System;

namespace Magic.Gameplay.GameRunEvents
{
    [Serializable]
    public class CheckCharacterDialog : CheckList<CharacterDialogData>
    {
    }
}
