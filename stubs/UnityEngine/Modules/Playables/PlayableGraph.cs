// Stand-in for the game engine: a graph of playables made when a director plays, with the director as its resolver.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
        private readonly Data data;

        private PlayableGraph(Data data)
        {
            this.data = data;
        }

        private sealed class Data
        {
            public object resolver;
            public bool valid = true;
            public readonly List<Playable> roots = new List<Playable>();
        }

        internal static PlayableGraph Create(object resolver) => new PlayableGraph(new Data { resolver = resolver });

        public bool IsValid() => data != null && data.valid;
        public object GetResolver() => data?.resolver;
        public int GetRootPlayableCount() => data != null ? data.roots.Count : 0;
        public Playable GetRootPlayable(int index) => data.roots[index];

        internal void AddRoot(Playable playable) => data.roots.Add(playable);

        /// <summary>
        /// This only marks the graph invalid. Its playables stay usable in this stub, unlike Unity,
        /// which destroys them with the graph.
        /// </summary>
        public void Destroy()
        {
            if (data != null)
            {
                data.valid = false;
            }
        }
    }
}
