using Magic.Packages.MagicLoading.Runtime.Loading;

namespace Magic.Packages.MagicLoading.Programming.UnityInteracting
{
    /// <summary>
    /// What the game asks of the loading, outside the loader itself.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>True while the asset is asked for and not there yet, so its objects can't be made.</summary>
        public static bool IsAssetCurrentlyPooling(MagicAsset asset)
        {
            return ResourceLoader.IsLoading(asset);
        }
    }
}
