// Stand-in for the game engine: a node of a playable graph, with its speed and its script.
namespace UnityEngine.Playables
{
    public struct Playable
    {
        private readonly Node node;

        internal Playable(PlayableGraph graph, PlayableBehaviour behaviour)
        {
            node = new Node { graph = graph, behaviour = behaviour };
        }

        internal sealed class Node
        {
            public PlayableGraph graph;
            public PlayableBehaviour behaviour;
            public double speed = 1d;
        }

        public static Playable Null => default;

        internal PlayableBehaviour Behaviour => node?.behaviour;

        public PlayableGraph GetGraph() => node != null ? node.graph : default;
        public double GetSpeed() => node != null ? node.speed : 0d;

        /// <summary>
        /// An invalid playable's speed change is ignored in this stub, whereas Unity throws for an
        /// invalid playable.
        /// </summary>
        public void SetSpeed(double value)
        {
            if (node != null)
            {
                node.speed = value;
            }
        }
    }
}
