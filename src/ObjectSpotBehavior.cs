/*
 * Base for spot behaviours that decide at start whether they may spawn, then spawn an asset either
 * onto an assigned target NPC or by loading and pooling it at the spot. Start defers the decision
 * by one frame. OnStartAfterAFrame fetches the spot save and sets CanSpawnObject. Subclasses then
 * choose CurrentObjectToSpawn and call SpawnCurrentObject, which routes to SpawnOnTargetObject or
 * SpawnOnSlotPos.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class ObjectSpotBehavior<T> : MagicBehavior where T : ObjectSpotData
{
    [SerializeField] [UnityEngine.Serialization.FormerlySerializedAs("spotData")] private T data;
    public T Data => data;

    public GameObject targetNPC;
    public RoomChangeDetector roomDetector;
    
    private NPCSpotSave spotSave;
    public bool CanSpawnObject { get; private set; } = true;
    
    public abstract MagicAsset CurrentObjectToSpawn { get; }
    protected bool HasSometingToSpawn => CurrentObjectToSpawn != null;
    protected NPCSpotSave SpotSave => spotSave;
    #region GameEvents

    private void Start()
    {
        MagicUtility.RunNextFrame(OnStartAfterAFrame);
    }

    #endregion
    
    protected virtual void OnStartAfterAFrame()
    {
        // Precedence is as follows. A valid disabling flag blocks the spot. Otherwise, a fulfilled
        // disabling quest group is consumed and blocks it this time. Otherwise, the spot is
        // enabled when it is mandatory or when the random roll passes.
        spotSave = ObjectSpotManager.singleton.GetSpotSave(Data);
        if (SpotSave.Data.flagDisablingSpot.HasDisablingFlagValid())
        {
            CanSpawnObject = false;
        }
        else if (SpotSave.HasDisablingEventValid())
        {
            SpotSave.ConsumeFirstDisablingEvent();
            CanSpawnObject = false;
        }
        else
            CanSpawnObject = SpotSave.IsMandatory() || WillBeRandomEnable();
    
        if (Data.disableTargetNPCIfNothingToSpawn && !CanSpawnObject && targetNPC != null)
            targetNPC.SetActive(false);
    }

    /// <summary>
    /// Random.Range(0f, 1f) includes both ends, so a chance of 0.1 enables the spot roughly 90% of
    /// the time, and a chance of 1 never enables it.
    /// </summary>
    private bool WillBeRandomEnable() => Random.Range(0f, 1f) > Data.chanceToDisplayNothing;

    public void SpawnCurrentObject()
    {
        // The enabled state is recorded one frame later, whether or not anything is spawned now.
        MagicUtility.RunNextFrame(() =>
        {
            if(SpotSave != null)
                SpotSave.wasEnableLastTime = HasSometingToSpawn;
        });
        
        if (!HasSometingToSpawn)
            return;

        if (targetNPC != null)
        {
            SpawnOnTargetObject();
        }
        else
        {
            LoadObject();
        }
    }
    
    protected void LoadObject()
    {
        ResourceLoader.singleton.LoadSingle(CurrentObjectToSpawn, false, OnPrefabLoaded, true);
    }
    

    /// <summary>
    /// Runs after the asset has loaded. The pooled instance is created at the spawn transform's
    /// position with identity rotation, then handed to SpawnOnSlotPos.
    /// </summary>
    private void OnPrefabLoaded()
    {
        var objPos = GetSpawnTransform();
        var spawnedObj = PoolManager.InstantiateAtPos(CurrentObjectToSpawn, objPos.position, Quaternion.identity, objPos).Item1;
        SpawnOnSlotPos(spawnedObj);
    }

    protected virtual Transform GetSpawnTransform() => this.transform;

    protected abstract void SpawnOnTargetObject();
    protected abstract void SpawnOnSlotPos(GameObject spawnedObj);

    #region Overrides of MagicBehavior

    protected override void LinkAllDependencies()
    {
        if (roomDetector == null)
        {
            roomDetector = controller.GetComponentInChildren<RoomChangeDetector>();
        }
    }

    #endregion
}
