using System;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// A random list entry that gives an asset to load and spawn.
    /// </summary>
    [Serializable]
    public class AssetAndWeight : ObjectAndWeight
    {
        public MagicAsset asset;

        public AssetAndWeight()
        {
        }

        public AssetAndWeight(ObjectAndWeight toCopy) : base(toCopy)
        {
            asset = (toCopy as AssetAndWeight)?.asset;
        }

        public override string EditorDescription => asset != null ? asset.ToString() : "<None>";
    }
}
