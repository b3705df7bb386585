// Stand-in for the game engine: an animation clip, known by its name and length.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
