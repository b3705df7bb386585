/*
 * At awake in play mode, picks GPE assets for the current sub-level's chunk category and spawns
 * them through the base spawner's EffectiveSpawn, run by the shared CoroutineHandler.
 * GetDynamicReferences and DoSpawn both call GetChosenOnes with a fresh Random seeded the same
 * way. For the same seed, ID, category and data, they therefore return the same list.
 */
using System.Collections;
using System.Collections.Generic;
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class ChunkCategoryGPESpawner : BasicObjectSpawner
{
    public ChunkCategoryGPESpawnerData data;

    public override List<MagicAsset> GetDynamicReferences()
    {
        return GetChosenOnes(ID);
    }

    /// <summary>
    /// Returns null when no data is assigned, and an empty list when no entry matches the category.
    /// </summary>
    protected List<MagicAsset> GetChosenOnes(int localID)
    {
        List<MagicAsset> ret = null;

        if (data)
        {
            string categoryName = DeathApPlayerData.Instance.GetSubLevelChunkCategory(0);
            // An empty or null sub-level category falls back to the category stored in the
            // sub-level's chunk data.
            if (categoryName == null || categoryName == string.Empty)
                categoryName = DeathApPlayerData.Instance.GetSubLevelChunkData(0).category;
            ret = data.GetGPE(categoryName, GetCurrentRandom(localID));            
        }

        return ret;
    }

    /// <summary>
    /// The seed is the current sub-level seed plus the local ID: seed 100 with ID 3 gives
    /// Random(103), so each spawner in a sub-level draws differently but the same each time.
    /// </summary>
    protected override System.Random GetCurrentRandom(int localID)
    {
        return new System.Random(DALevelManager.Instance.GetCurrentSubLevelSeed() + localID);
    }

    public override void OnAwake()
    {
        base.OnAwake();

        if (Application.isPlaying)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(DoSpawn());
        }
    }

    IEnumerator DoSpawn()
    {
        ToSpawn = GetChosenOnes(ID);
        yield return base.EffectiveSpawn();
    }
}

public class ChunkCategoryGPESpawnerData : GameData
{
    public List<CategoryInfo> gpeForCategory = new List<CategoryInfo>();

    [System.Serializable]
    public class CategoryInfo
    {
        [ChunkCategory]
        public string category;
        public RandomList possibleGPE;
    }

    /// <summary>
    /// Every entry whose category matches adds its picks, so duplicate category entries add
    /// together. Picks that are not AssetAndWeight are skipped.
    /// </summary>
    internal List<MagicAsset> GetGPE(string categoryName, System.Random currentRandom)
    {
        List<MagicAsset> ret = new List<MagicAsset>();

        for (int i = 0; i < gpeForCategory.Count; i++)
        {
            if (gpeForCategory[i].category == categoryName)
            {
                List<ObjectAndWeight> obj = null;
                gpeForCategory[i].possibleGPE.GetAssetToSpawn(currentRandom, out obj, false);
                for (int j = 0; j < obj.Count; j++)
                {
                    if (obj[j] is AssetAndWeight)
                    {
                        ret.Add((obj[j] as AssetAndWeight).asset);
                    }
                }
            }
        }

        return ret;
    }
}
