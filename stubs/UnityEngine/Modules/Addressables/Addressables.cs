// Stand-in for Addressables: loads assets by key from a table that the host fills.
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();

        public static void Register(object key, Object asset) => assets[key] = asset;

        /// <summary>Done at once: succeeded with the asset registered under the key when it is a T, failed otherwise.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            if (key != null && assets.TryGetValue(key, out Object asset) && asset is T result)
            {
                return new AsyncOperationHandle<T>(result, AsyncOperationStatus.Succeeded);
            }
            return new AsyncOperationHandle<T>(default, AsyncOperationStatus.Failed);
        }
    }
}
