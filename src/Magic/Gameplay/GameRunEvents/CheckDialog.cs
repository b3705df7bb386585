/*
 * A serializable CheckList of DialogData entries, usable as a field.
 */
using System;

namespace Magic.Gameplay.GameRunEvents
{
    [Serializable]
    public class CheckDialog : CheckList<DialogData>
    {
    }
}
