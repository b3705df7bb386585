using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

namespace Magic.Helpers
{
    /// <summary>
    /// Maps a spawnable asset (a weapon pickup) to the flag it gives, so that the flag's pooled
    /// assets load with it.
    /// </summary>
    public class FlagMapper : SingletonScriptableObject<FlagMapper>
    {
        [Serializable]
        public class AssetToFlag
        {
            public MagicAsset asset;
            public global::Flag flag;
        }

        public List<AssetToFlag> assetsToFlags = new List<AssetToFlag>();

        [NonSerialized]
        private List<AssetToFlag> validEntries;

        public void Awake()
        {
            validEntries = assetsToFlags.FindAll(entry => entry != null && entry.asset != null && entry.flag != null);
        }

        /// <summary>
        /// FlagToPooledList's assets for each flag mapped to asset; empty when none.
        /// </summary>
        public List<MagicAsset> GetResourceForAsset(MagicAsset asset)
        {
            if (validEntries == null)
                Awake();
            List<MagicAsset> resources = new List<MagicAsset>();
            foreach (AssetToFlag entry in validEntries)
            {
                if (entry.asset.Equals(asset))
                    resources.AddRange(FlagToPooledList.Instance.GetData(entry.flag));
            }
            return resources;
        }
    }
}
