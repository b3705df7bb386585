// Stand-in for the game engine: the script of a playable, called back as its graph runs.
namespace UnityEngine.Playables
{
    public abstract class PlayableBehaviour
    {
        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        /// <summary>A copy of a template, as the engine makes one per playable.</summary>
        internal PlayableBehaviour Copy() => (PlayableBehaviour)MemberwiseClone();
    }
}
