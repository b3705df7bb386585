/*
 * Chooses pickable assets from configured data, loads them, spawns them at anchor transforms and
 * counts how many get picked. OnAwake fills assetsToSpawn, either as a copy of a fixed list or
 * through repeated weighted random draws, and then starts one load per asset. Each load callback
 * counts down nbLoadToWait, and the last one triggers SpawnPickables. Each spawned pickable is
 * subscribed through OnPicked, and weapon collectibles get a randomly drawn weapon flag and level.
 * When the pick count reaches maxPick, the remaining pickables are unsubscribed and released;
 * destroying the behavior releases them the same way.
 */
using Magic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using UnityEngine;

public class PickableChooserGPE : MagicBehavior, IOnAwake, IOnDestroy
{
    public PickableChooserGPEData data = null;
    public List<Transform> possiblesPickablePositions = new List<Transform>();

    /// Pickables loading management
    private List<MagicAsset> assetsToSpawn = new List<MagicAsset>();
    private List<PickableObjectBehavior> spawnedPickables = new List<PickableObjectBehavior>();
    /// <summary>
    /// Outstanding load callbacks. Set to the asset count before loads start and counted down in
    /// OnPickableLoaded. With an empty asset list no load runs, so SpawnPickables is never called.
    /// </summary>
    private int nbLoadToWait = 0;

    /// Pickables pick
    private int nbPickablesPicked = 0;

    /// <summary>
    /// Created in OnAwake with this behavior's instance ID as an argument, and used as the random
    /// source for both the pickable draws and the weapon draws.
    /// </summary>
    private CYVATRARandom random;

    #region IOnAwake && IOnDestroy
    /// <summary>
    /// Order matters: random must exist before the RANDOM_LIST draws, and the asset list must be
    /// filled before LoadAssetToSpawn reads its count.
    /// </summary>
    public void OnAwake()
    {
        random = new CYVATRARandom(true, GetInstanceID());
        FillAssetsToSpawn();
        LoadAssetToSpawn();
    }
    public void OnDestroyBehavior()
    {
        ReleaseSpawnedObjects();
    }
    #endregion

    private void FillAssetsToSpawn()
    {
        // Cleared first so that a repeated fill replaces the list instead of appending to it.
        assetsToSpawn.Clear();
        switch (data.pickableType)
        {
            case PickableChooserGPEData.EPickableType.LIST:
                // LIST mode takes every asset as is, and possibleChoices has no effect here.
                data.possiblesPicakablesList.CopyToCustomEnumerable(ref assetsToSpawn);
                break;
            case PickableChooserGPEData.EPickableType.RANDOM_LIST:
                if (data.disableSelectedItem)
                {
                    // Called on the shared random list before drawing, because the loop below sets
                    // TemporaryDisable on each chosen entry.
                    data.possiblesPickablesRandomList.randomL.RenitTemporaryDisable();
                }

                // Stops once possibleChoices assets are collected or after 1000 attempts. If draws
                // keep returning nothing, the list ends up shorter than requested instead of
                // looping forever.
                for (int i = 0; (assetsToSpawn.Count < data.possibleChoices && i < 1000); i++)
                {
                    List<ObjectAndWeight> selectedAssets = new List<ObjectAndWeight>();
                    // Only the first returned entry is used, and it is cast to AssetAndWeight to
                    // reach its asset.
                    data.possiblesPickablesRandomList.randomL.GetAssetToSpawn(random.GetSeededRandom(), out selectedAssets, true);
                    if (selectedAssets.Count > 0)
                    {
                        ObjectAndWeight selectedPickable = selectedAssets[0];
                        assetsToSpawn.Add((selectedPickable as AssetAndWeight).asset);
                        if(data.disableSelectedItem)
                        {
                            selectedPickable.TemporaryDisable = true;
                        }
                    }
                }
                
                break;
        }
    }

    private void LoadAssetToSpawn()
    {
        nbLoadToWait = assetsToSpawn.Count;

        foreach (MagicAsset asset in assetsToSpawn)
        {
            SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(asset, false, OnPickableLoaded);
        }
    }

    private void OnPickableLoaded()
    {
        --nbLoadToWait;
        if (nbLoadToWait == 0)
        {
            /// Now all load are done (or fail, in this case, there's no instance so nothing will be instanciated below), so we can spawn
            SpawnPickables();
        }
    }

    private void SpawnPickables()
    {
        for (int i = 0; i < assetsToSpawn.Count; i++)
        {
            MagicAsset asset = assetsToSpawn[i];

            // Asset i uses anchor i while one exists, and later assets reuse the last anchor. For
            // example, with 3 assets and 2 anchors, asset 2 spawns at anchor 1. With no anchors,
            // the controller transform is used. The chosen transform also becomes the parent.
            Transform assetPosition = possiblesPickablePositions.Count > 0 ? (possiblesPickablePositions.Count > i ? possiblesPickablePositions[i] : possiblesPickablePositions[possiblesPickablePositions.Count - 1]) : controller.transform;

            GameObject instanciated = PoolManager.InstantiateAtPos(asset, assetPosition.position, Quaternion.identity, assetPosition).Item1;
            if (instanciated == null)
            {
                MagicDebug.DebugLogError(string.Format("{0}: Error when spawing asset {1} ! Continuing.", GetType(), asset?.AssetName), asset.Asset);
                continue;
            }

            // If no MagicCustomController is found, the null-conditional call is skipped and
            // pickableBehaviorAdded stays null, so the error branch below handles it.
            MagicCustomController mcc = instanciated.GetComponentInChildren<MagicCustomController>();            
            PickableObjectBehavior pickableBehaviorAdded = null;
            mcc?.TryGetSpecificBehavior<PickableObjectBehavior>(ref pickableBehaviorAdded);
            if (pickableBehaviorAdded == null)
            {
                MagicDebug.DebugLogError(string.Format("{0}: No pickable behavior on {1} ! Continuing.", GetType(), asset?.AssetName), asset.Asset);
                continue;
            }

            // A weapon collectible must have its weapon assigned before it is tracked.
            WeaponCollectibleBehavior weaponBehavior = pickableBehaviorAdded as WeaponCollectibleBehavior;
            if (weaponBehavior != null)
            {
                SetWeaponInfo(weaponBehavior);
            }

            spawnedPickables.Add(pickableBehaviorAdded);
            // This subscription is how picks are counted. It is removed in OnObjectPicked or in
            // ReleaseSpawnedObjects.
            pickableBehaviorAdded.OnPicked += OnObjectPicked;
        }

        nbPickablesPicked = 0;
    }

    /// <summary>
    /// Set the weapon info of the given weaponBehavior, using the random weapon list of this plot picker
    /// </summary>
    /// <param name="weaponBehavior"></param>
    private void SetWeaponInfo(WeaponCollectibleBehavior weaponBehavior)
    {
        List<ObjectAndWeight> weaponsSelected = new List<ObjectAndWeight>();
        // Uses the ref overload with false as its last argument, unlike the pickable draw. The
        // first entry is then read as a FlagAndWeight.
        data.allWeaponsRandomList.GetAssetToSpawn(random.GetSeededRandom(), ref weaponsSelected, false);
        if (weaponsSelected.Count == 0)
        {
            MagicDebug.DebugLogError(string.Format("{0}: No weapon selected for spawned weapon collectible ! Continuing.", GetType()), weaponBehavior);
            return;
        }

        Flag flagWeapon = (weaponsSelected[0] as FlagAndWeight).flag;
        PlayerMeleeFightComponent.WeaponInfo newWeaponInfo = new PlayerMeleeFightComponent.WeaponInfo();
        newWeaponInfo.weaponFlag = flagWeapon;
        // The level comes from LootManager, keyed by this behavior's instance ID and its
        // controller.
        newWeaponInfo.level = SingletonNoEdit<LootManager>.singleton.GetLevelOfDroppedWeapon(GetInstanceID(), controller);

        weaponBehavior.SetWeaponToGiveInfo(newWeaponInfo);
    }

    private void OnObjectPicked(PickableObjectBehavior pickable)
    {
        // The picked object is unsubscribed and removed from the list, so ReleaseSpawnedObjects
        // below does not touch it. Its own release is left to the pickable itself.
        pickable.OnPicked -= OnObjectPicked;
        spawnedPickables.Remove(pickable);
        data.onPickObjectActions?.Execute(this);

        ++nbPickablesPicked;
        // Equality test: with maxPick 1 the first pick triggers the end actions. With maxPick 0 or
        // below the count, which is already 1 at this point, never matches, so the end actions
        // never run.
        if (nbPickablesPicked == data.maxPick)
        {
            data.onMaxPickReachedActions?.Execute(this);

            ReleaseSpawnedObjects();
        }
    }

    private void ReleaseSpawnedObjects()
    {
        // Walks backwards so that RemoveAt never shifts indices that are still to be visited.
        for (int i = spawnedPickables.Count - 1; i >= 0; i--)
        {
            spawnedPickables[i].OnPicked -= OnObjectPicked;
            spawnedPickables[i].ReleaseObject();
            spawnedPickables.RemoveAt(i);
        }
    }

    protected override void LinkAllDependencies() {}
}
