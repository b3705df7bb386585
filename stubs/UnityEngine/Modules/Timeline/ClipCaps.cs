// Stand-in for the game engine: what a timeline clip can do.
using System;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
    }
}
