// Stand-in for the game engine: an effect graph, known by the names of the properties it exposes.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object
    {
        private readonly HashSet<string> exposed;

        internal bool Exposes(string name) => exposed.Contains(name);
    }
}
