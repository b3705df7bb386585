using UnityEngine;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// Marks the root of an object made by the PoolManager, with the asset it was made from.
    /// </summary>
    public class PooledObject : MonoBehaviour
    {
        public MagicAsset asset;
        public bool inPool;
    }
}
