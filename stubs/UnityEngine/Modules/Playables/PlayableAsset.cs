// Stand-in for the game engine: an asset that makes the playables a director plays.
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        /// <summary>Seconds; an asset that does not know its length plays until stopped.</summary>
        public virtual double duration => double.PositiveInfinity;
    }
}
