using System;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// A reference to an asset by its address (Guid), loaded where the engine keeps addressable
    /// assets. Two references to the same address are equal.
    /// </summary>
    [Serializable]
    public class MagicAsset : UnityEngine.AddressableAssets.AssetReference
    {
        public string Guid = "";

        public MagicAsset()
        {
        }

        public MagicAsset(string guid) : base(guid)
        {
            Guid = guid;
        }

        public override object RuntimeKey => Guid;

        /// <summary>
        /// The asset, loaded on first use when nothing loaded it before.
        /// </summary>
        public UnityEngine.Object Asset => ResourceLoader.Load(this);

        public string AssetName
        {
            get
            {
                UnityEngine.Object asset = Asset;
                return asset != null ? asset.name : Guid;
            }
        }

        public (UnityEngine.GameObject, PooledObject) InstantiateAtPos(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
        {
            return PoolManager.InstantiateAtPos(this, position, rotation);
        }

        public override bool Equals(object obj)
        {
            return obj is MagicAsset other && other.Guid == Guid;
        }

        public override int GetHashCode()
        {
            return (Guid ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return AssetName;
        }
    }
}
