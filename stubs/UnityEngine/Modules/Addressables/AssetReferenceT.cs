// Stand-in for Addressables: a reference to an asset of a given type.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }
}
