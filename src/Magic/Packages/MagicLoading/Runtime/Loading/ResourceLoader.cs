using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// Loads the game's assets by address and keeps them until everything is unloaded (assets
    /// loaded with keepLoaded stay). A callback runs once its asset is there: at once when the
    /// load is synchronized, else on the next frame.
    /// </summary>
    public class ResourceLoader : SingletonNoEdit<ResourceLoader>
    {
        private static readonly Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();
        private static readonly HashSet<string> kept = new HashSet<string>();
        /// <summary>Guids of the loads that are not there before the next frame, once per load.</summary>
        private static readonly List<string> pending = new List<string>();

        public void LoadSingle(MagicAsset asset, bool synchronize = false, Action callback = null, bool keepLoaded = false)
        {
            if (asset != null)
            {
                Load(asset);
                if (keepLoaded)
                    kept.Add(asset.Guid);
                if (!synchronize)
                {
                    pending.Add(asset.Guid);
                    Magic.Helpers.MagicUtility.RunNextFrame(() => pending.Remove(asset.Guid));
                }
            }
            if (callback == null)
                return;
            if (synchronize)
                callback();
            else
                Magic.Helpers.MagicUtility.RunNextFrame(callback);
        }

        public void LoadSingle(MagicAsset asset, bool blocking, Action callback)
        {
            LoadSingle(asset, blocking, callback, false);
        }

        public void LoadMany(IEnumerable<MagicAsset> assets, bool keepLoaded = false)
        {
            if (assets == null)
                return;
            foreach (MagicAsset asset in assets)
                LoadSingle(asset, true, null, keepLoaded);
        }

        /// <summary>
        /// A copy of the asset that is not pooled: it lives until it is destroyed.
        /// </summary>
        public GameObject InstantiateManually(MagicAsset asset)
        {
            GameObject prefab = asset?.Asset as GameObject;
            return prefab != null ? Instantiate(prefab) : null;
        }

        /// <summary>True from a load that is not synchronized until its asset is there.</summary>
        public static bool IsLoading(MagicAsset asset)
        {
            return asset != null && pending.Contains(asset.Guid);
        }

        public static UnityEngine.Object Load(MagicAsset asset)
        {
            if (asset == null || string.IsNullOrEmpty(asset.Guid))
                return null;
            if (loaded.TryGetValue(asset.Guid, out UnityEngine.Object found) && found != null)
                return found;
            UnityEngine.Object result = null;
            Addressables.LoadAssetAsync<UnityEngine.Object>(asset.RuntimeKey).Completed += handle => result = handle.Result;
            if (result != null)
                loaded[asset.Guid] = result;
            return result;
        }

        /// <summary>
        /// Forgets every loaded asset but those loaded with keepLoaded.
        /// </summary>
        public static void UnloadAll()
        {
            List<string> toForget = new List<string>();
            foreach (string guid in loaded.Keys)
                if (!kept.Contains(guid))
                    toForget.Add(guid);
            foreach (string guid in toForget)
                loaded.Remove(guid);
        }
    }
}
