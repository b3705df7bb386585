/*
 * For one level chunk, holds a weight offset and a remaining-run counter per generation descriptor
 * ID. A proposal adds to a descriptor's offset and restarts its counter; run ends count the
 * counter down and zero the offset when it runs out. The chunk reference is not serialized:
 * OnBeforeSave stores its savable ID, and OnAfterLoad resolves it back. After that, ApplySaveData
 * aligns the entries with the chunk's current descriptor list.
 */
using Magic.Gameplay.DropTable;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChunkOddsSave : ISaveCallbackReceiver
{
    [Serializable]
    public class GenDescriptorOdds
    {
        public int genDescriptorId;
        public float weightToAdd;
        public int nbRuns;

        public GenDescriptorOdds(int genDescriptorId)
        {
            this.genDescriptorId = genDescriptorId;
            this.weightToAdd = 0;
            this.nbRuns = 0;
        }
    }

    /// <summary>
    /// Resolved from save_chunkDataId after loading. It must be set before AddNonSavedGenDesc or
    /// RemoveNonExistingsOdds runs, since both read its descriptorList.
    /// </summary>
    [NonSerialized]
    public LevelChunkData chunkData;

    [SerializeField]
    private List<GenDescriptorOdds> genDescriptorOdds;

    [SerializeField]
    private string save_chunkDataId;

    public ChunkOddsSave(LevelChunkData chunkData)
    {
        this.chunkData = chunkData;

        this.genDescriptorOdds = new List<GenDescriptorOdds>();

        AddNonSavedGenDesc();
    }

    /// <summary>
    /// Adds a zeroed entry for each descriptor ID of the chunk that is not yet present; existing
    /// entries keep their values.
    /// </summary>
    public void AddNonSavedGenDesc()
    {
        foreach (var desc in chunkData.descriptorList)
        {
            bool alreadyInRef = false;
            foreach (var genDescSave in genDescriptorOdds)
            {
                if (genDescSave.genDescriptorId == desc.ID)
                {
                    alreadyInRef = true;
                    break;
                }         
            }
            if (!alreadyInRef)
            {
                genDescriptorOdds.Add(new GenDescriptorOdds(desc.ID));
            }
        }
    }

    public void RemoveNonExistingsOdds()
    {
        // Walks backwards so that RemoveAt does not shift entries not yet visited.
        for (int i = genDescriptorOdds.Count - 1; i >= 0; i--)
        {
            bool existInRef = false;
            foreach (var desc in chunkData.descriptorList)
            {
                if(genDescriptorOdds[i].genDescriptorId == desc.ID)
                {
                    existInRef = true;
                    break;
                }
            }
            if (!existInRef)
                genDescriptorOdds.RemoveAt(i);
        }
    }

    /// <summary>
    /// Only the first entry with a matching ID is changed, and an unknown ID is ignored. nbRuns is
    /// overwritten, not added to.
    /// </summary>
    public void IncreaseWeightForDescriptor(LevelChunkData.GenDescriptorInfo genDescriptorInfo, float modifyValueIfProposed, int nbRuns)
    {
        foreach (var odd in genDescriptorOdds)
        {
            if(odd.genDescriptorId == genDescriptorInfo.ID)
            {
                odd.weightToAdd += modifyValueIfProposed;
                odd.nbRuns = nbRuns;
                break;
            }
        }
    }

    public float GetModifyValueForGenDescriptor(int genDescId)
    {
        foreach (var odd in genDescriptorOdds)
        {
            if (odd.genDescriptorId == genDescId)
            {
                return odd.weightToAdd;
            }
        }
        return 0;
    }


    /// <summary>
    /// Example with the defaults -0.5 and 2 runs: two proposals in one run give weightToAdd -1.0
    /// and nbRuns 2. The first run end leaves nbRuns at 1 and the weight unchanged; the second
    /// brings nbRuns to 0 and resets the weight to 0.
    /// </summary>
    public void OnRunEnd()
    {
        for (int i = genDescriptorOdds.Count - 1; i >= 0; i--)
        {
            genDescriptorOdds[i].nbRuns--;
            if (genDescriptorOdds[i].nbRuns <= 0)
            {
                genDescriptorOdds[i].weightToAdd = 0;
            }
        }
    }

    public void ApplySaveData()
    {
        RemoveNonExistingsOdds();
        AddNonSavedGenDesc();
    }

    public void OnAfterLoad()
    {
        this.chunkData = (LevelChunkData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(LevelChunkData), save_chunkDataId);
    }

    public void OnBeforeSave()
    {
        this.save_chunkDataId = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(LevelChunkData), this.chunkData);
    }
}
