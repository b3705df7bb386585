using System;
using Magic.Packages.MagicLoading.Runtime.Loading;

namespace Magic.Generator
{
    /// <summary>
    /// A reference to a level generation descriptor asset by its address.
    /// </summary>
    [Serializable]
    public class AssetReferenceLevelGenDescriptor : MagicAsset
    {
        public new string AssetGUID => Guid;

        public UnityEngine.Object GetLevelGenDescriptor => Asset;
    }
}
