/*
 * A serializable CheckList of string entries, usable as a field.
 */
using System;

namespace Magic.Gameplay.GameRunEvents
{
    [Serializable]
    public class CheckStringList : CheckList<string>
    {
    }
}
