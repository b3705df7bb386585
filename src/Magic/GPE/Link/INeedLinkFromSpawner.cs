using UnityEngine;

namespace Magic.GPE.Link
{
    /// <summary>An object that its spawner links, once spawned, to the object it spawned it for.</summary>
    public interface INeedLinkFromSpawner
    {
        void Link(GameObject target);
    }
}
