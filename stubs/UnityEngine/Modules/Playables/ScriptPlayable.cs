// Stand-in for the game engine: a playable run by a copy of a script template.
namespace UnityEngine.Playables
{
    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private readonly Playable playable;

        private ScriptPlayable(Playable playable)
        {
            this.playable = playable;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template != null ? (T)template.Copy() : new T();
            Playable playable = new Playable(graph, behaviour);
            behaviour.OnPlayableCreate(playable);
            return new ScriptPlayable<T>(playable);
        }

        public static implicit operator Playable(ScriptPlayable<T> playable) => playable.playable;
    }
}
