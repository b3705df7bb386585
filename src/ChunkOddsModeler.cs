/*
 * Tracks temporary weight adjustments for each generation descriptor of every level chunk listed
 * in the modeler data. The adjustments are held in ChunkOddsSave entries keyed by chunk. A
 * proposal of a chunk descriptor adjusts its weight, weight queries read that value back, and each
 * run end lets every entry count down. After loading, ApplySaveData rebuilds the dictionary from
 * the persisted entries and adds any concerned chunk still missing.
 */
using Magic.Gameplay.DropTable;
using Magic.Helpers;
using System.Collections.Generic;
using UnityEngine;

public class ChunkOddsModeler : MonoBehaviour
{
    public ChunkOddsModelerData chunkOddsData;

    public Dictionary<LevelChunkData, ChunkOddsSave> chunkOddsSave = new Dictionary<LevelChunkData, ChunkOddsSave>();
    
    void Start()
    {
        CreateMissingChunkSave();
    }

    public void OnRunEnd()
    {
        foreach (var keyValue in chunkOddsSave)
        {
            keyValue.Value.OnRunEnd();
        }
    }

    /// <summary>
    /// Returns 0 for a chunk without an entry, so untracked chunks get no weight change.
    /// </summary>
    public float GetWeightToAddForGenDescriptor(LevelChunkData chunkData, int genDescId)
    {
        if (chunkOddsSave.TryGetValue(chunkData, out ChunkOddsSave save))
        {
            return save.GetModifyValueForGenDescriptor(genDescId);
        }
        return 0;
    }

    /// <summary>
    /// Proposals for chunks not in the dictionary are ignored.
    /// </summary>
    public void OnChunkProposed(LevelChunkData chunkData, LevelChunkData.GenDescriptorInfo genDescriptorInfo)
    {
        if (chunkOddsSave.TryGetValue(chunkData, out ChunkOddsSave save))
        {
            save.IncreaseWeightForDescriptor(genDescriptorInfo, chunkOddsData.modifyValueIfProposed, chunkOddsData.runDuration);
        }
    }

    private void CreateMissingChunkSave()
    {
        foreach (var chunkData in chunkOddsData.concernedChunks)
        {
            if (!chunkOddsSave.TryGetValue(chunkData, out ChunkOddsSave save))
            {
                save = new ChunkOddsSave(chunkData);
                chunkOddsSave.Add(chunkData, save);
            }
        }
    }

    private void Clear()
    {
        chunkOddsSave.Clear();
    }

    /// <summary>
    /// The dictionary is emptied first so that only persisted entries remain. Each saved entry is
    /// keyed by its chunkData, and Dictionary.Add throws if two of them share a chunk. Concerned
    /// chunks that are still missing are then added fresh, and every entry reconciles its
    /// descriptor list with its chunk.
    /// </summary>
    public void ApplySaveData()
    {
        Clear();

        if(PersistentGameData.instance.allData.chunkOddsModelerSaves != null)
        {
            foreach (var save in PersistentGameData.instance.allData.chunkOddsModelerSaves)
            {
                chunkOddsSave.Add(save.chunkData, save);
            }
        }

        CreateMissingChunkSave();

        foreach (var chunkOddSave in chunkOddsSave)
        {
            chunkOddSave.Value.ApplySaveData();
        }
    }
}
