using UnityEngine;

namespace MagicPlatformSteam
{
    /// <summary>
    /// Makes the platform manager, kept across scenes, with a Steam loader, and starts Steam. Later
    /// calls keep the manager that exists.
    /// </summary>
    public static class PlatformManagerSteam
    {
        public static void Init()
        {
            if (PlatformManager.singleton != null)
                return;

            GameObject platformObject = new GameObject("PlatformManager");
            Object.DontDestroyOnLoad(platformObject);

            LoaderSteam loader = platformObject.AddComponent<LoaderSteam>();
            PlatformManager manager = platformObject.AddComponent<PlatformManager>();
            manager.Loader = loader;
            loader.Load();
        }
    }
}
