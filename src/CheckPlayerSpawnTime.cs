/*
 * Tells the loading data that the player spawn has awoken, and fills spawn with a child
 * ObjectSpawnOnStart when none is assigned.
 */
using Magic;
using Magic.Packages.MagicLoading;

public class CheckPlayerSpawnTime : MagicBehavior, IOnAwake
{ 

    public BasicObjectSpawner spawn;

    public void OnAwake()
    {
        LoadingSettings.completeLoadingData.PlayerSpawnAwake();
    }

    protected override void LinkAllDependencies()
    {
        if (spawn == null)
        {
            spawn = controller.GetComponentInChildren<ObjectSpawnOnStart>();
        }
    }
}
