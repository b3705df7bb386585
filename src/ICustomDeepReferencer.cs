using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// An object that lists by itself the assets and pooled objects it needs loaded.
/// </summary>
public interface ICustomDeepReferencer
{
    List<MagicAsset> GetMagicAssetsDependencies();
    List<PooledObject> GetPooledObjectDependencies();
    UnityEngine.Object Holder { get; }
}
