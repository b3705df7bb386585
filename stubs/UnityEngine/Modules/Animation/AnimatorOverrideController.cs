// Stand-in for the game engine: a controller standing in for another one, with that one's clips.
namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public override AnimationClip[] animationClips => runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
    }
}
