/*
 * Sets up global gameplay state once at startup: frame rate cap, animation hashes, player and
 * persistent data, a random debug seed, and handlers run when a scene unload starts or ends. Each
 * frame afterwards it adds real elapsed time to the saved play time while a player exists and a
 * save slot is selected.
 */
using Magic.Event_System;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Character;
using System.Collections.Generic;
using UnityEngine;

public class GlobalGameplayInits : MonoBehaviour
{
    public bool useMaxFps = true;
    public int maxFPS = 60;
    private DeathApPlayerData daPlayerData = new DeathApPlayerData();

    [Collectible] public List<int> permanentCollectibles;

    private PersistentGameData persistentData = new PersistentGameData();

    private void Awake()
    {
        ChangeFps();
        AnimToHashCode.Init();

        if (daPlayerData == null)
        {
            daPlayerData = new DeathApPlayerData();
        }

        // Init failures are only logged so the rest of Awake still runs.
        try
        {
            daPlayerData.Init();
        }
        catch (System.Exception e)
        {
            Magic.Helpers.MagicDebug.DebugLogException(e);
        }

        // Assigned after Init, so this inspector list is the value left once Awake ends.
        daPlayerData.PermanentCollectibles = permanentCollectibles;

        if (persistentData == null)
        {
            persistentData = new PersistentGameData();
        }

        try
        {
            persistentData.Init();
        }
        catch (System.Exception e)
        {
            Magic.Helpers.MagicDebug.DebugLogException(e);
        }

        // Random.Range's integer upper bound is exclusive, so the seed never equals int.MaxValue.
        debugLevelSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);

        LoadSchedulerNotifier.OnUnloadStart += MagicCustomController.ReleaseAllControllersExceptPlayers;
        LoadSchedulerNotifier.OnUnloadStart += PlayerSpawner.UnparentPlayers;
        LoadSchedulerNotifier.OnUnloadStart += CameraFrame.CleanAll;
        LoadSchedulerNotifier.OnUnloadEnd += CameraFrame.CleanAll;
        LoadSchedulerNotifier.OnUnloadStart += InGamePositionTargetManager.Clear;
        LoadSchedulerNotifier.OnUnloadStart += Magic.Packages.MagicLoading.LoadingSettings.completeLoadingData.UnloadAllStarted;
    }

    private void ChangeFps()
    {
        if(useMaxFps) Application.targetFrameRate = maxFPS;
    }

    public void Update()
    {
        if (persistentData == null || PlayerSpawner.GetFirstPlayer() == null) return;
        if ((SaveManager.GetAllSavedData() as MultiSlotSavedData).CurrentSlot == -1)
            return;

        // Frames taking 5 seconds or more, such as after a stall, are not counted as play time.
        if (Time.unscaledDeltaTime < 5f)
        {
            PersistentGameData.instance.allData.playTime += Time.unscaledDeltaTime;
        }
    }

    public static int debugLevelSeed;
}
