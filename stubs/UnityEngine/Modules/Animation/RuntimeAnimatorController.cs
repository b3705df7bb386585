// Stand-in for the game engine: an animator controller, holding its clips.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] clips = new AnimationClip[0];

        public virtual AnimationClip[] animationClips
        {
            get => clips;
            set => clips = value ?? new AnimationClip[0];
        }
    }
}
