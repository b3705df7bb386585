/*
 * Spawns assets picked at random from a RandomList, using the generator returned by
 * GetCurrentRandom for this spawner's ID. In play mode the choice is made at OnAwake and made
 * again whenever the list reports a change. OnPrePool and OnListChange preload the chosen assets
 * and the resources FlagMapper maps to them. Spawning is deferred through the shared coroutine
 * handler until AnyNotReady turns false. Then each chosen entry is spawned CurrentCpt times.
 */
using System.Collections.Generic;
using DeathAP.Level;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Progression;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = System.Random;

[ExecuteInEditMode]
public class RandomSpawner : BasicObjectSpawner, ILootable
{
    public RandomList randomList;

    private int toSpawnCount = 1;
    private List<MagicAsset> toSpawn = new List<MagicAsset>();
    private List<ObjectAndWeight> allToSpawn = new List<ObjectAndWeight>();

    public override List<MagicAsset> ToSpawn
    {
        get => toSpawn;
        set => value = toSpawn;
    }
    
    public RandomList GetList()
    {
        return randomList;
    }

    public void Start()
    {
        if (!Application.isPlaying)
            return;

        switch (SaveState.NotSpawned)
        {
            case SaveState.NotSpawned:
                // Waits until no dependency reports not ready, then spawns every chosen entry.
                SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(MagicUtility.RunWhenTrue(EffectiveRandomSpawn,()=> !AnyNotReady()));
                break;
            case SaveState.Spawned:
                SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(MagicUtility.RunWhenTrue(EffectiveRandomSpawn,()=> !AnyNotReady()));
                break;
            case SaveState.SpawnedAndDestroyed:
                break;
        }
    }

    private void EffectiveRandomSpawn()
    {
        // Starts one EffectiveSpawn coroutine per copy. An entry at index i with CurrentCpt 3
        // starts three coroutines for i.
        for(int i = 0; i< this.allToSpawn.Count; i++)
        {
            for (int j = 0; j<this.allToSpawn[i].CurrentCpt; j++) 
            {
                SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(EffectiveSpawn(i));
            }
        }
    }

    public enum SaveState
    {
        NotSpawned =0,
        Spawned = 1,
        SpawnedAndDestroyed = 2,

    }
    /// <summary>
    /// The subscription is made in edit mode too, since the class runs with ExecuteInEditMode. The
    /// choice itself is made only in play mode.
    /// </summary>
    public override void OnAwake()
    {
        base.OnAwake();
        if (Application.isPlaying) 
            toSpawn = GetChosenOne(ID);
       
        RandomList list = GetList();
        list.OnRandomListChanged += OnListChange;
    }

    public void OnDestroy()
    {
        {
            RandomList list = GetList();
            list.OnRandomListChanged -= OnListChange;
        }
    }
    
    /// <summary>
    /// Fills allToSpawn from the list and keeps the assets of AssetAndWeight entries only. The
    /// toSpawn field is cleared and refilled in place, and that same list instance is returned.
    /// </summary>
    protected List<MagicAsset> GetChosenOne(int localID)
    {
        Random random = GetCurrentRandom(localID);
        randomList.GetAssetToSpawn(random, out allToSpawn, false);
        toSpawn.Clear();
        for (int i=0; i<allToSpawn.Count; i++) 
        {
            if (allToSpawn[i] is AssetAndWeight)
            {
                 toSpawn.Add((allToSpawn[i] as AssetAndWeight).asset);
            }
        }
        return toSpawn;
    }

    public override List<MagicAsset> GetDynamicReferences()
    {
        // Because GetChosenOne returns the toSpawn field itself, base references added below also
        // end up in toSpawn.
        List<MagicAsset> list = GetChosenOne(ID);
        List<MagicAsset> toCheck = base.GetDynamicReferences();
        if (toCheck != null)
        {
            for (int i = 0; i < toCheck.Count; i++)
                list.AddUniqueList(toCheck[i]);
        }
        return list;
    }

    public override System.Collections.IEnumerator OnPrePool()
    {
        LoadNeeded();
        yield return MagicSlicer.ReturnInstant;
    }
    private void LoadNeeded()
    {
        // Loads the chosen assets first, then the extra resources FlagMapper lists for each one.
        SingletonNoEdit<ResourceLoader>.singleton.LoadMany(ToSpawn, true);
        for (int i = 0; i < ToSpawn.Count; i++)
        {
            SingletonNoEdit<ResourceLoader>.singleton.LoadMany(SingletonScriptableObject<FlagMapper>.Instance.GetResourceForAsset(ToSpawn[i]), true);
        }
    }

    public void DoLoot()
    {
        SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(MagicUtility.RunWhenTrue(EffectiveRandomSpawn, () => !AnyNotReady()));
    }

    public void OnListChange()
    {
        // Unity's == reports a destroyed component as null. The handler then unhooks itself from
        // the list instead of rerolling.
        if (this == null)
        {
            RandomList list = GetList();
            list.OnRandomListChanged -= OnListChange;
            return;
        }
        if (Application.isPlaying)
        {
            toSpawn = GetChosenOne(ID);
            LoadNeeded();
        }
    }
}
