/*
 * A serializable CheckList of Integer entries, usable as a field.
 */
using System;

namespace Magic.Gameplay.GameRunEvents
{
    [Serializable]
    public class CheckIntList : CheckList<Integer>
    {
    }
}
