// Stand-in for Addressables: a reference to an asset by its id, loaded through Addressables and holding its load.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            AssetGUID = guid;
        }

        public string AssetGUID { get; set; }
        public virtual object RuntimeKey => AssetGUID;
        public AsyncOperationHandle OperationHandle { get; protected set; }

        public bool IsValid() => OperationHandle.IsValid();

        /// <summary>Loading twice without a release is refused, as in the real package.</summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (IsValid())
            {
                throw new InvalidOperationException("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
            }
            AsyncOperationHandle<TObject> handle = Addressables.LoadAssetAsync<TObject>(RuntimeKey);
            OperationHandle = handle;
            return handle;
        }

        public virtual void ReleaseAsset()
        {
            OperationHandle.Release();
            OperationHandle = default;
        }
    }
}
