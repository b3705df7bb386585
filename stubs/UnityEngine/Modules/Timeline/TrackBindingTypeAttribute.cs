// Stand-in for the game engine: the kind of object a track binds to, handed to its clips as player data.
using System;

namespace UnityEngine.Timeline
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }

        public Type type { get; }
    }
}
