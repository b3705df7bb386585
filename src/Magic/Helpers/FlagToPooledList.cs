using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

namespace Magic.Helpers
{
    /// <summary>
    /// The assets to load and pool while a flag is held, such as a weapon's prefabs.
    /// </summary>
    public class FlagToPooledList : SingletonSerializedScriptableObject<FlagToPooledList>
    {
        [Serializable]
        public class FlagAndAssets
        {
            public global::Flag flag;
            public List<MagicAsset> assets = new List<MagicAsset>();
        }

        public List<FlagAndAssets> allFlagData = new List<FlagAndAssets>();

        [NonSerialized]
        private Dictionary<string, FlagAndAssets> byGuid;

        /// <summary>
        /// Indexes the entries by flag guid.
        /// </summary>
        public void Awake()
        {
            byGuid = new Dictionary<string, FlagAndAssets>();
            foreach (FlagAndAssets entry in allFlagData)
            {
                if (entry != null && entry.flag != null)
                    byGuid[entry.flag.GetGuid()] = entry;
            }
        }

        /// <summary>
        /// An empty list for a flag without assets.
        /// </summary>
        public List<MagicAsset> GetData(global::Flag flag)
        {
            if (byGuid == null)
                Awake();
            if (flag != null && byGuid.TryGetValue(flag.GetGuid(), out FlagAndAssets entry))
                return entry.assets;
            return new List<MagicAsset>();
        }

        /// <summary>
        /// The flag of that asset name, or null.
        /// </summary>
        public global::Flag GetFlag(string flagName)
        {
            foreach (FlagAndAssets entry in allFlagData)
            {
                if (entry != null && entry.flag != null && entry.flag.name == flagName)
                    return entry.flag;
            }
            return null;
        }
    }
}
