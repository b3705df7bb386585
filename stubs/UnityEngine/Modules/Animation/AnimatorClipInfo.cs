// Stand-in for the game engine: the clip an animator layer plays now.
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        public AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }
}
