/*
 * Spawns the player once, after the first room has loaded and spawning is allowed. It waits until
 * none of the save's curse dependencies and extra assets is still pooling, or until a timeout
 * passes. OnEnable subscribes to the level manager's room-loaded event, and the handler
 * unsubscribes itself after the first room. Update polls the spawn blocker and the dependency
 * check each frame. SpawnPlayer starts the spawn coroutine, resets the blocker and latches
 * hasSpawn. OnDisable clears every flag and the timer, so re-enabling waits for a new room load.
 */
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Programming.UnityInteracting;
using UnityEngine;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class DAPlayerSpawner : BasicObjectSpawner
{
    /// <summary>
    /// Backing list returned by the ToSpawn getter.
    /// </summary>
    public List<MagicAsset> toSpawnOnStart;

    public bool hasSpawn = false;
    public bool firstRoomLoaded = false;

    [ImportantField(ImportantFieldSettings.CanBeNull)]
    public List<MagicAsset> additionalDependenciesToCheck;
    public float checkDependenciesTimeOutDuration = 5f;
    /// <summary>
    /// Zero means the dependency list has not been built yet for this spawn attempt.
    /// </summary>
    private float dependenciesTimeOutTimer = 0f;
    /// <summary>
    /// Starts as the save's curse dependencies plus the extra assets, and shrinks as entries finish
    /// pooling.
    /// </summary>
    List<MagicAsset> cursesDependencies;

    #region Overrided Methods
    public override List<MagicAsset> ToSpawn
    {
        get
        {
            return this.toSpawnOnStart;
        }
        set
        {
            value = toSpawnOnStart;
        }
    }

    public void Start()
    {
        hasSpawn = false;
        dependenciesTimeOutTimer = 0f;
    }

    public void OnEnable()
    {
        if (!Application.isPlaying) { return; }
        DALevelManager.singleton.onRoomLoaded += OnRoomLoaded;
    }

    public void OnDisable()
    {
        if (!Application.isPlaying) { return; }
        DALevelManager.singleton.onRoomLoaded -= OnRoomLoaded;
        this.firstRoomLoaded = false;
        this.hasSpawn = false;
        this.dependenciesTimeOutTimer = 0f;
    }

    private void OnRoomLoaded(Magic.RoomEditor.RoomData obj)
    {
        this.firstRoomLoaded = true;
        // Only the first room load matters, so the handler removes itself straight away.
        DALevelManager.singleton.onRoomLoaded -= OnRoomLoaded;
    }

    public void Update()
    {
        if (!Application.isPlaying || this.hasSpawn || !this.firstRoomLoaded) { return; }

        // The && short-circuits, so the dependency timer only advances on frames where the spawn
        // blocker allows a spawn.
        if(SingletonMagic<SpawnBlockerManager>.singleton.CanSpawnPlayer() && IsDependenciesLoaded())
        {
            SpawnPlayer();
        }
    }
    #endregion

    private void SpawnPlayer()
    {
        // The coroutine runs on the shared CoroutineHandler rather than on this component.
        SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(this.EffectiveSpawn());
        SingletonMagic<SpawnBlockerManager>.singleton.RenitBlocker();
        // Latching hasSpawn makes Update return early from now on, so the player spawns only once
        // per enable.
        this.hasSpawn = true;
    }

    private bool IsDependenciesLoaded()
    {
        // The timer is zero only on the first check, because it grows by Time.deltaTime right
        // after, so the list is built once.
        if (dependenciesTimeOutTimer == 0f)
        {
            InitDependencies();
        }

        dependenciesTimeOutTimer += Time.deltaTime;
        // With the default 5 s at 60 fps, about 300 frames of checking pass before the spawn goes
        // ahead whether assets are ready or not.
        if (dependenciesTimeOutTimer > checkDependenciesTimeOutDuration)
        {
            return true;
        }

        return IsSaveDependenciesLoaded();
    }

    private void InitDependencies()
    {
        cursesDependencies = DeathApPlayerData.Instance.CurrentCursesDependencies;
        if (cursesDependencies == null)
        {
            cursesDependencies = new List<MagicAsset>();
        }
        // Extra assets are appended after the save's list, so both sets are waited on together.
        if (additionalDependenciesToCheck != null && additionalDependenciesToCheck.Count > 0)
        {
            cursesDependencies.AddRange(additionalDependenciesToCheck);
        }
    }

    private bool IsSaveDependenciesLoaded()
    {
        if (cursesDependencies == null || cursesDependencies.Count == 0)
        {
            return true;
        }

        // Each asset that is no longer pooling is removed, and i-- makes up for the shift. The
        // loop stops at the first asset still pooling. Example: [A done, B pooling, C] leaves [B,
        // C] and returns false, and the next frame starts at B.
        for (int i = 0; i < cursesDependencies.Count; i++)
        {
            if (ResourceManager.IsAssetCurrentlyPooling(cursesDependencies[i]))
            {
                return false;
            }
            else
            {
                cursesDependencies.RemoveAt(i);
                i--;
            }
        }

        return true;
    }

    /// <summary>
    /// Starts the spawn coroutine without setting hasSpawn or resetting the blocker.
    /// </summary>
    public void DebugSpawn()
    {
        if (Application.isPlaying)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(this.EffectiveSpawn());
        }
    }
}
