/*
 * Describes one level chunk: its category, flags, and two weighted lists of level generator
 * descriptors, one normal and one iconic. A descriptor is picked by a seeded weighted roll that
 * skips entries disabled by GUID in DALevelManager or flagged inactive. The pick falls back to the
 * first list entry, or to securityDescriptor when the list is empty. Each entry's weight is its
 * authored weight plus a run adjustment, floored at zero. ContainsIconic and ContainsOnlyIconic
 * sum those weights to tell sub-level filtering whether the chunk can serve iconic or normal
 * sub-levels. Display name and visual category come from the descriptor entry first, then from the
 * chunk's category.
 */
using System;
using Magic.Generator;
using Magic.Helpers;
using UnityEngine;

public class LevelChunkData : ScriptableObject, IDatabaseSaved
{
    /// <summary>
    /// One candidate descriptor with its base weight, sound preset name, optional display-name and
    /// visual-category overrides, and an inactive flag.
    /// </summary>
    [Serializable]
    public class GenDescriptorInfo
    {
        public AssetReferenceLevelGenDescriptor genDescriptor;
        public int ID = -1;
        [SerializeField]
        private float weight = 1;
        public bool disableWhenChoose;
        public string soundPresset = "default";

        public bool hasSpecificChunkName = false;
        [I2Term()]
        public string specificChunkName;

        public bool overrideCategoryVisual = false;
        [ChunkCategory()]
        public string overrideCategory;

        [Space]
        public HandleBool isInactive = new HandleBool(false, "IsActive", typeof(LevelChunkData));
        
        public string GetChunkName()
        {
            if (hasSpecificChunkName)
            {
                return specificChunkName;
            }else
                return null;
        }
        
        public ChunkCategoryList.ChunkInfo GetChunkCategory()
        {
            if (overrideCategoryVisual)
            {
                return SingletonSerializedScriptableObject<ChunkCategoryList>.Instance.GetChunk(overrideCategory);
            }
            else
                return null;
        }

        /// <summary>
        /// Adds the RunModelerManager adjustment for this chunk and ID to the authored weight. The
        /// clamp only raises negatives to zero; for example, 1 + (-3) = -2 becomes 0.
        /// </summary>
        public float GetWeight(LevelChunkData chunkData)
        {
            var additionalWeight = RunModelerManager.singleton.GetWeightToAddForGenDescriptor(chunkData, ID);
            var result = weight + additionalWeight;
            
            //Security, weight must be positive
            result = Mathf.Clamp(result, 0, result);
            return result;
        }
    }

    /// <summary>
    /// Sums the weights of iconic entries whose GUID is not disabled; inactive flags are not
    /// checked here. True only when the list is non-empty and the total is positive.
    /// </summary>
    public bool ContainsIconic
    {
        get
        {
            float iconicWeight = 0;
            foreach (var genDesc in iconicDescriptorList)
            {
                if (DALevelManager.Instance.IsLevelGenDescDisabled(genDesc.genDescriptor.AssetGUID))
                {
                    continue;
                }

                iconicWeight += genDesc.GetWeight(this);
            }

            return iconicDescriptorList.Length != 0 && iconicWeight > 0;
        }
    }

    /// <summary>
    /// True when there are no normal entries or their enabled weight totals zero. The iconic list
    /// is not consulted.
    /// </summary>
    public bool ContainsOnlyIconic
    {
        get
        {
            float normalWeight = 0;
            foreach (var genDesc in descriptorList)
            {
                if (DALevelManager.Instance.IsLevelGenDescDisabled(genDesc.genDescriptor.AssetGUID))
                {
                    continue;
                }

                normalWeight += genDesc.GetWeight(this);
            }
            return descriptorList.Length == 0 || normalWeight == 0;
        }
    }
    
    public string chunkName;
    [ChunkCategory()]
    public string category;
    [Tooltip("Disable category after we choose this chunk (for the rest of the level).")]
    public bool disableCategoryWhenChoose;
    public bool disableLevelGenWhenChoose;
    
    /// <summary>
    /// Case-sensitive substring test: "FinalBoss" counts as a boss, while exactly "MiniBoss" does
    /// not.
    /// </summary>
    public bool IsBoss => category != "MiniBoss" && category.Contains("Boss");
    public bool IsShop => category == "Shop";
    public bool IsForge => category == "Forge";
    
    public GenDescriptorInfo[] descriptorList;
    public GenDescriptorInfo[] iconicDescriptorList;
    public AssetReferenceLevelGenDescriptor securityDescriptor;
    public bool overrideCategoryName = false;
    [I2Term()]
    public string overridedChunkName;

    /// <summary>
    /// Searches the normal list, then the iconic list, returning the first descriptor whose
    /// AssetGUID matches, or null.
    /// </summary>
    public AssetReferenceLevelGenDescriptor GetLevelGenDesc(string GUID)
    {
        for (int i = 0; i < descriptorList.Length; i++)
        {
            if (descriptorList[i].genDescriptor.AssetGUID == GUID)
            {
                return descriptorList[i].genDescriptor;
            }
        }
        for (int i = 0; i < iconicDescriptorList.Length; i++)
        {
            if (iconicDescriptorList[i].genDescriptor.AssetGUID == GUID)
            {
                return iconicDescriptorList[i].genDescriptor;
            }
        }

        return null;
    }

    /// <summary>
    /// The iconic list is used only when it is requested and non-empty; otherwise the normal list
    /// is used.
    /// </summary>
    public GenDescriptorInfo GetRandomLevelGenInfo(int currentSubLevel = 0, bool isIconic = false)
    {
        if (isIconic && iconicDescriptorList.Length != 0)
        {
            return GetRandomLevelGenDescInfoFromList(currentSubLevel, ref iconicDescriptorList);
        }
        else
        {
            return GetRandomLevelGenDescInfoFromList(currentSubLevel, ref descriptorList);
        }
    }
    
    public AssetReferenceLevelGenDescriptor GetRandomLevelGenDesc(int currentSubLevel = 0, bool isIconic = false)
    {
        if (isIconic && iconicDescriptorList.Length != 0)
        {
            return GetRandomLevelGenDescFromList(currentSubLevel, ref iconicDescriptorList);
        }
        else
        {
            return GetRandomLevelGenDescFromList(currentSubLevel, ref descriptorList);
        }
    }

    /// <summary>
    /// Seeded by level seed + level index + sub-level, so each sub-level gets a fixed pick. Both
    /// passes must skip the same entries so that cumulative weights line up. Example: enabled
    /// weights 1 and 3 give a total of 4; a roll of 2.5 passes the first entry (1) and lands on the
    /// second (4). An entry with an empty Guid is passed over for the next one beyond the roll.
    /// Without a hit, the method returns descList[0], whatever its state, or null for an empty
    /// list.
    /// </summary>
    GenDescriptorInfo GetRandomLevelGenDescInfoFromList(int currentSubLevel, ref GenDescriptorInfo[] descList)
    {
        var random = new System.Random(DALevelManager.Instance.GetCurrentLevelSeed() + DALevelManager.Instance.GetCurrentLevelIndex() + currentSubLevel);
        float maxWeight = 0;
        for (int i = 0; i < descList.Length; i++)
        {
            if (DALevelManager.Instance.IsLevelGenDescDisabled(descList[i].genDescriptor.AssetGUID))
            {
                continue;
            }
            if (descList[i].isInactive.GetValue())
            {
                continue;
            }
            maxWeight += descList[i].GetWeight(this);
        }

        var randomWeight = (float)random.NextDouble() * maxWeight;
        float currentMaxWeight = 0;
        for (int i = 0; i < descList.Length; i++)
        {
            if (DALevelManager.Instance.IsLevelGenDescDisabled(descList[i].genDescriptor.AssetGUID))
            {
                continue;
            }
            if (descList[i].isInactive.GetValue())
            {
                continue;
            }
            currentMaxWeight += descList[i].GetWeight(this);
            if (randomWeight < currentMaxWeight)
            {
                var isValid = descList[i].genDescriptor.Guid != null && descList[i].genDescriptor.Guid != "";
                if (isValid)
                {
                    return descList[i];
                }
            }
        }
        
        if(descList.Length == 0) 
            return null;
        
        return descList[0];
    }

    /// <summary>
    /// A null entry falls back to securityDescriptor, and to null when that is unset as well.
    /// </summary>
    public AssetReferenceLevelGenDescriptor GetLevelGenDescFromGenDescriptorInfo(
        GenDescriptorInfo genInfo)
    {
        if (genInfo != null) return genInfo.genDescriptor;
        if (securityDescriptor != null) return securityDescriptor;
        
        return null;
    }

    /// <summary>
    /// The inner pick is null only for an empty list, so securityDescriptor is reached only in that
    /// case.
    /// </summary>
    AssetReferenceLevelGenDescriptor GetRandomLevelGenDescFromList(int currentSubLevel, ref GenDescriptorInfo[] descList)
    {
        var info = GetRandomLevelGenDescInfoFromList(currentSubLevel, ref descList);
        if(info != null)
            return info.genDescriptor;
        if (securityDescriptor != null)
        {
            return securityDescriptor;
        }

        return null;
    }

    /// <summary>
    /// Compares descriptors with ==, searching the normal list before the iconic list; null when
    /// neither holds it.
    /// </summary>
    public GenDescriptorInfo GetDescriptorInfoAssociatedTo(AssetReferenceLevelGenDescriptor genDesc)
    {
        for (int i = 0; i < descriptorList.Length; i++)
        {
            if (descriptorList[i].genDescriptor == genDesc)
            {
                return descriptorList[i];
            }
        }
        for (int i = 0; i < iconicDescriptorList.Length; i++)
        {
            if (iconicDescriptorList[i].genDescriptor == genDesc)
            {
                return iconicDescriptorList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A specific name on the descriptor entry wins. Otherwise the chunk's overridden name applies
    /// if overrideCategoryName is set, else the category's ingameName. genDescInfo may be null.
    /// </summary>
    public string GetChunkName(GenDescriptorInfo genDescInfo)
    {
        var catInfo = SingletonSerializedScriptableObject<ChunkCategoryList>.Instance.GetChunk(category);
        
        if (overrideCategoryName)
        {
            return genDescInfo?.GetChunkName() ?? overridedChunkName;
        }
        
        return genDescInfo?.GetChunkName() ?? catInfo.ingameName;
    }

    /// <summary>
    /// Uses the entry's override category when it sets one, else the chunk's own category info.
    /// </summary>
    public ChunkCategoryList.ChunkInfo GetVisualChunkCat(GenDescriptorInfo genDescInfo)
    {
        return genDescInfo?.GetChunkCategory() ?? SingletonSerializedScriptableObject<ChunkCategoryList>.Instance.GetChunk(category);
    }
    
    [HideInInspector][SerializeField]
    string guid;

    public string GetGuid()
    {
        return guid;
    }
}
