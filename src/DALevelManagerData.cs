/*
 * Holds the level configuration and turns it into concrete chunk choices for each sub-level. Level
 * entries are looked up by name in levelList, and the transitions between them are resolved the
 * same way. When chunks are requested for a sub-level, the level entry first rolls which mandatory
 * chunks belong to the current sub-level and whether that sub-level is iconic. The sub-level entry
 * then filters its weighted list by category quota and by iconic relevance before drawing.
 * Category quotas live in CurrentCategoryStatus, which Reinit fills and UpdateCategoryStatus and
 * AddCategoryToDisable change between draws. Every roll uses a System.Random built from run, level
 * or sub-level seeds, so the same seeds repeat the same picks.
 */
using System;
using System.Collections.Generic;
using Coffee.UIExtensions;
using DefaultNamespace.General;
using Magic.Generator;
using Magic.Helpers;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

/// <summary>
/// Top-level container for the level settings; the lookup methods search levelList linearly by
/// levelName, and the nested types below carry the per-level and per-sub-level settings.
/// </summary>
public class DALevelManagerData : GameData
{
    #region SubClass
    /// <summary>
    /// One category quota: IsCategoryDisabled treats a count of zero or less as disabled, and
    /// UpdateCategoryStatus lowers it by one for each selected chunk of that category.
    /// </summary>
    [System.Serializable]
    public class CategoryStatusInfo
    {
        [ChunkCategory()]
        public string categoryName;
        /// <summary>
        /// With the default of 1, a single chosen chunk of this category drops it to 0, and later
        /// draws in the level skip the category.
        /// </summary>
        public int count = 1;
    }

    [System.Serializable]
    public class LevelModifier
    {
        public GlobalDataModifier modifier;
        public bool removeAtEnd = true;
    }

    /// <summary>
    /// A chunk forced into a level: GetPossibleMandatoryChunk rolls one sub-level from
    /// appearSubLevelIndex and keeps the chunk only when that value equals
    /// DALevelManager.CurrentSubLevel + 1.
    /// </summary>
    [Serializable]
    public class MandatoryChunk
    {
        public LevelChunkData chunkData;
        [Tooltip("List of sub level index where the mandatory chunk may appear.")]
        public int[] appearSubLevelIndex;
        public bool mayNotAppear;
        /// <summary>
        /// Compared against NextDouble() * 100, so a value of 10 skips the chunk on about one roll
        /// in ten; it is read only when mayNotAppear is set.
        /// </summary>
        [Tooltip("Change that the chunk not appear at all. (in percent)")]
        public float mayNotAppearChance = 10;
        /// <summary>
        /// When false, GetPossibleChunks adds the chunk before drawing, and it takes one of the
        /// drawn slots. When true, the chunk is inserted at index 0 after the draws, on top of the
        /// count.
        /// </summary>
        [Tooltip("If true, increase chunk count from the current sub level")]
        public bool increaseChunkCount = false;
    }

    /// <summary>
    /// IsSubLevelIconic picks one value from this array per level and compares it directly with the
    /// sub-level index it is given.
    /// </summary>
    [Serializable]
    public class IconicChunkSettings
    {
        public int[] appearSubLevelIndex;
    }

    /// <summary>
    /// IsLevelUnlocked reads unlockType: Quest checks the run's unlock quests for this level, and
    /// FinishGame maps finishType to a persistent game flag.
    /// </summary>
    [Serializable]
    public class UnlockQuest
    {
        public enum UnlockType
        {
            Quest,
            FinishGame
        }
        public enum FinishType
        {
            None,
            W5,
            W8,
            W9
        }

        [I2Term]
        public string challengeFailedLocName;
        public UnlockType unlockType;
        public List<UnlockLevelQuestData> unlockQuests;
        public FinishType finishType;
    }
    
    #endregion

    #region PublicField

    /// <summary>
    /// Name lookups return the first entry whose levelName matches, so any later entry with the
    /// same name is never found.
    /// </summary>
    public List<DALevelInfo> levelList = new List<DALevelInfo>();
    public AssetReferenceLevelGenDescriptor lobbyDescriptor;
    [I2Term]
    public string lobbyLocalizeLevelName;
    [I2Term]
    public string restRoomLocalizeLevelName;
    public RestRoomInfo[] restRoomScene;
    public Color firstColor = Color.white;
    public Color secondColor = Color.white;

    /// <summary>
    /// Stored as a level name and resolved through GetLevelInfo. firstLevel is also the fallback
    /// when GetNextPossibleLevel receives an empty name.
    /// </summary>
    [DALevelInfo] 
    public string proofOfConceptLevel; 
    [DALevelInfo] 
    public string firstLevel;
    public GameAction[] onFinishLoading;
    
    public LevelSoundData levelSoundData;
    public AssetReferenceLevelGenDescriptor backupSceneDescriptor;
    #endregion

    #region PublicMethod

    public DALevelInfo GetProofOfConceptLevel()
    {
        return GetLevelInfo(proofOfConceptLevel);
    }

    public DALevelInfo GetFirstLevel()
    {
        return GetLevelInfo(firstLevel);
    }

    /// <summary>
    /// Linear scan returning the first exact match, or null when no entry has that name.
    /// </summary>
    public DALevelInfo GetLevelInfo(string levelName)
    {
        foreach (var levelInfo in levelList)
        {
            if (levelInfo.levelName == levelName)
            {
                return levelInfo;
            }
        }

        return null;
    }

    /// <summary>
    /// "RestRoom" and "Lobby" are checked before the list, so a level with either name never gets
    /// its own localized name. An unknown name yields the literal "...".
    /// </summary>
    public string GetLevelLocalizeName(string levelName)
    {
        if(levelName == "RestRoom")
            return restRoomLocalizeLevelName;
        if(levelName == "Lobby")
            return lobbyLocalizeLevelName;
        
        foreach (var levelInfo in levelList)
        {
            if (levelInfo.levelName == levelName)
            {
                return levelInfo.localizeLevelName;
            }
        }

        return "...";
    }

    /// <summary>
    /// An empty name starts from firstLevel. An unknown level logs an error and returns null rather
    /// than an empty list. Transition targets missing from levelList are skipped silently, so the
    /// result can be empty.
    /// </summary>
    public List<DALevelInfo> GetNextPossibleLevel(string currentLevel)
    {
        if (currentLevel == "")
        {
            currentLevel = firstLevel;
        }

        var currentLevelInfo = GetLevelInfo(currentLevel);
        if (currentLevelInfo == null)
        {
            Debug.LogError("No next possible level found for : " + currentLevel);
            return null;
        }

        var results = new List<DALevelInfo>();
        for (var i = 0; i < currentLevelInfo.possibleLevelTransitions.Count; i++)
        {
            var possibleLevel = GetLevelInfo(currentLevelInfo.possibleLevelTransitions[i].levelName);
            if(possibleLevel != null)
                results.Add(possibleLevel);
        }

        


        return results;
    }
    #endregion

    #region SubClass

    /// <summary>
    /// One level: its sub-level chunk lists, mandatory and iconic chunk rules, category quotas and
    /// unlock rule. CurrentCategoryStatus holds the runtime quota state.
    /// </summary>
    [Serializable]
    public class DALevelInfo
    {
        public string levelName;
        [I2Term]
        public string localizeLevelName;
        public Sprite levelIcon;
        [I2Term]
        public string levelEffectName;
        public AssetReferenceLevelGenDescriptor descriptor;
        public Color levelColor = Color.black;
        public int levelDepth = -1;
        public DASubLevelInfo[] subLevels;

        public IconicChunkSettings iconicSettings;
        public MandatoryChunk[] mandatoryChunks;
        public CategoryStatusInfo[] categoryStatus;

        [Space]
        public List<DALevelTransision> possibleLevelTransitions = new List<DALevelTransision>();
        
        /// <summary>
        /// Reached only from GetPossibleChunks, after all ten draw attempts end with an empty
        /// result; a null reference adds nothing.
        /// </summary>
        [Tooltip("Security levelChunk use if we dont found any possible chunk.")]
        public LevelChunkData securityChunk;
        public LevelSoundData levelSoundData;
        public GameAction[] startLevelAction;
        public GameAction[] quitLevelAction;

        [Space] public List<LevelModifier> levelModifiers;
        
        [Space]
        public UnlockQuest unlockQuest;

        /// <summary>
        /// Rebuilds CurrentCategoryStatus from the authored quotas. Until it runs, the list is
        /// empty and IsCategoryDisabled reports every category as enabled.
        /// </summary>
        public void Reinit()
        {
            InitCategoryStatus();
        }
        
        /// <summary>
        /// Returns a single chunk from subLevels[0] through GetChunk, which draws with the level
        /// seed from LevelManager and applies no category or iconic filtering.
        /// </summary>
        public LevelChunkData GetFirstSubLevel()
        {
            if(subLevels == null || subLevels.Length == 0)
                return null;

            var result = subLevels[0].GetChunk();
            return result;
        }

        /// <summary>
        /// An index past the end is clamped to the last sub-level; with 3 sub-levels, index 5
        /// becomes 2. Negative indices are not clamped.
        /// </summary>
        public List<LevelChunkData> GetPossibleChunkForSubLevel(int subLevelIndex)
        {
            if (subLevels == null || subLevels.Length == 0)
                return null;

            if (subLevelIndex >= subLevels.Length)
            {
                subLevelIndex = subLevels.Length - 1;
            }

            // Mandatory chunks are matched against DALevelManager.CurrentSubLevel, not against
            // subLevelIndex, so a clamped index still uses the live sub-level for mandatory rolls.
            var mandatoryChunkForThisSL = GetPossibleMandatoryChunk();
            var result =
                subLevels[subLevelIndex].GetPossibleChunks(DALevelManager.Instance.GetCurrentSubLevelSeed(),
                    mandatoryChunkForThisSL, this, IsSubLevelIconic(subLevelIndex));
            return result;
        }

        /// <summary>
        /// Always draws from the last sub-level, with an empty mandatory list, so no mandatory
        /// chunk is added to the boss pick.
        /// </summary>
        public List<LevelChunkData> GetBossChunkForSubLevel()
        {
            if(subLevels == null || subLevels.Length == 0)
                return null;

            var subLevelIndex = subLevels.Length - 1;
            var result = subLevels[subLevelIndex].GetPossibleChunks(DALevelManager.Instance.GetCurrentSubLevelSeed(), new List<MandatoryChunk>(), this, IsSubLevelIconic(subLevelIndex));
            return result;
        }

        /// <summary>
        /// Seeded by the run's initial seed plus the level index, so every sub-level of one level
        /// replays the same rolls. Each entry uses a draw from the shared stream: the skip roll
        /// only when mayNotAppear is set, then the sub-level pick. Entries with an empty array use
        /// none, so reordering mandatoryChunks changes the results. Example: {2, 4} with the pick
        /// landing on 4 adds the chunk only while CurrentSubLevel is 3.
        /// </summary>
        List<MandatoryChunk> GetPossibleMandatoryChunk()
        {
            var resultList = new List<MandatoryChunk>();
            Random random = new Random(DeathApPlayerData.Instance.GetInitialSeed(0) + DALevelManager.Instance.GetCurrentLevelIndex());
            for (int i = 0; i < mandatoryChunks.Length; i++)
            {
                if(mandatoryChunks[i].appearSubLevelIndex.Length == 0)
                    continue;
                
                if (mandatoryChunks[i].mayNotAppear && ((float)random.NextDouble() * 100 < mandatoryChunks[i].mayNotAppearChance))
                    continue;
                
                int randomSub = random.Next(0, mandatoryChunks[i].appearSubLevelIndex.Length);
                if(mandatoryChunks[i].appearSubLevelIndex[randomSub] == DALevelManager.Instance.CurrentSubLevel + 1){
                    resultList.Add(mandatoryChunks[i]);
                }
            }

            return resultList;
        }

        /// <summary>
        /// The +1 in the seed keeps this roll apart from the mandatory-chunk stream. The seed does
        /// not depend on the sub-level, so at most one index per level is iconic. Example: {1, 3}
        /// with random index 1 makes only sub-level 3 iconic.
        /// </summary>
        public bool IsSubLevelIconic(int subLevelIndex)
        {
            if (iconicSettings.appearSubLevelIndex.Length == 0)
                return false;
            
            Random random = new Random(DeathApPlayerData.Instance.GetInitialSeed(0) + DALevelManager.Instance.GetCurrentLevelIndex() + 1);
            var randomIndex = random.Next(0, iconicSettings.appearSubLevelIndex.Length);
            var result = iconicSettings.appearSubLevelIndex[randomIndex] == subLevelIndex;
            return result;
        }

        /// <summary>
        /// Runtime copy of the quotas. InitCategoryStatus creates new entries, so changing counts
        /// here leaves the authored categoryStatus untouched.
        /// </summary>
        public List<CategoryStatusInfo> CurrentCategoryStatus { get; set; } = new List<CategoryStatusInfo>();

        protected void InitCategoryStatus()
        {
            CurrentCategoryStatus.Clear();
            for (var i = 0; i < categoryStatus.Length; i++)
            {
                CurrentCategoryStatus.Add(new CategoryStatusInfo()
                {
                    categoryName = categoryStatus[i].categoryName,
                    count = categoryStatus[i].count
                });
            }
        }

        /// <summary>
        /// Each selected chunk decrements every entry with a matching category name. Counts can go
        /// below zero, and categories with no entry are ignored.
        /// </summary>
        public void UpdateCategoryStatus(List<LevelChunkData> selectedChunk)
        {
            for (int i = 0; i < selectedChunk.Count; i++)
            {
                for (int j = 0; j < CurrentCategoryStatus.Count; j++)
                {
                    if (CurrentCategoryStatus[j].categoryName == selectedChunk[i].category)
                    {
                        CurrentCategoryStatus[j].count--;
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the first matching entry, or appends a zero-count entry if none exists. Either
        /// way IsCategoryDisabled then returns true for that category.
        /// </summary>
        public void AddCategoryToDisable(string category)
        {
            for (int i = 0; i < CurrentCategoryStatus.Count; i++)
            {
                if (CurrentCategoryStatus[i].categoryName == category)
                {
                    CurrentCategoryStatus[i].count = 0;
                    return;
                }
            }
            
            CurrentCategoryStatus.Add(new CategoryStatusInfo()
            {
                categoryName = category,
                count = 0
            });
        }

        /// <summary>
        /// True if any entry with this name has a count of zero or less. A category with no entry
        /// is treated as enabled.
        /// </summary>
        public bool IsCategoryDisabled(string categoryName)
        {
            for (int i = 0; i < CurrentCategoryStatus.Count; i++)
            {
                if (CurrentCategoryStatus[i].categoryName == categoryName)
                {
                    if (CurrentCategoryStatus[i].count <= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For Quest, an empty unlockQuests list unlocks at once. Otherwise every run quest whose
        /// AssociatedLevelName is this level must be SUCCESS, and if none is associated the result
        /// is true. For FinishGame, None unlocks and the other values read persistent flags. Any
        /// other path returns true.
        /// </summary>
        public bool IsLevelUnlocked()
        {
            if (unlockQuest.unlockType == UnlockQuest.UnlockType.Quest)
            {
                if (unlockQuest.unlockQuests.Count == 0)
                    return true;
            
                foreach (var unlockLevelQuest in DA_GameRunManager.singleton.UnlockLevelQuests)
                {
                    if(unlockLevelQuest.AssociatedLevelName != levelName)
                        continue;

                    if (unlockLevelQuest.CurrenteState != UnlockLevelQuest.EState.SUCCESS)
                    {
                        return false;
                    }
                }
                return true;
            }
            
            if(unlockQuest.unlockType == UnlockQuest.UnlockType.FinishGame)
            {
                switch (unlockQuest.finishType)
                {
                    case UnlockQuest.FinishType.None:
                        return true;
                    case UnlockQuest.FinishType.W5:
                        return PersistentGameData.instance.allData.hasBeattenWarBoss;
                    case UnlockQuest.FinishType.W8:
                        return PersistentGameData.instance.allData.hasBeattenTimeBoss;
                    case UnlockQuest.FinishType.W9:
                        return PersistentGameData.instance.allData.hasSeenSpecialEnding;
                }
            }
						
            return true;

        }
    }

    /// <summary>
    /// One sub-level: a weighted RandomList of chunk entries and the range of how many chunks to
    /// draw.
    /// </summary>
    [Serializable]
    public class DASubLevelInfo
    {
        public RandomList chunkList;
        /// <summary>
        /// Both bounds are inclusive because the draw uses Next(x, y + 1); for example, (2, 4)
        /// yields 2, 3 or 4 chunks.
        /// </summary>
        public Vector2Int chunkCount = Vector2Int.one;
        /// <summary>
        /// Resets and refreshes the list, then takes the first entry of one draw made with
        /// GetRandom.
        /// </summary>
        public LevelChunkData GetChunk()
        {
            List<ObjectAndWeight> assetResult = null;
            chunkList.RenitTemporaryDisable();
            chunkList.RefreshRandomList();
            chunkList.GetAssetToSpawn(GetRandom(), out assetResult);
            return (assetResult[0] as DALevelChunkManager.LevelChunkAndWeight).chunkData;
        }

        /// <summary>
        /// The drawn count, the draw order and the filters all derive from randomSeed, so equal
        /// seeds and equal quota state give the same list.
        /// </summary>
        public List<LevelChunkData> GetPossibleChunks(int randomSeed, List<MandatoryChunk> mandatoryChunks, DALevelInfo levelInfo, bool iconic = false)
        {
            var random = new Random(randomSeed);

            // The count is rolled first, so it is the first value taken from this seed's sequence.
            var count = random.Next(chunkCount.x, chunkCount.y + 1);
            
            var result = new List<LevelChunkData>(count);
            foreach (var chunk in mandatoryChunks)
            {
                if (!chunk.increaseChunkCount)
                {
                    result.Add(chunk.chunkData);
                }
            }
            // Clears the flags set by the previous call before this call applies its own category
            // and iconic filters.
            chunkList.RenitTemporaryDisable();
            chunkList.RefreshRandomList();
            
            if(levelInfo != null)
                RecursivelyDisableDependOnCategory(chunkList.allAssets, levelInfo);
            
            RecursivelyDisableNonRelevantEntry(chunkList.allAssets, iconic);
            // c caps the loop at ten draws. A single draw may return several entries, so the
            // result can exceed count. Mandatory chunks added above already count toward it.
            int c = 0;
            while ((result.Count < count && c < 10) )
            {
                c++;
                List<ObjectAndWeight> assetResult = null;
                chunkList.GetAssetToSpawn(random, out assetResult, true);
                if (assetResult != null && assetResult.Count > 0)
                {
                    for (var i = 0; i < assetResult.Count; i++)
                    {
                        result.Add((assetResult[i] as DALevelChunkManager.LevelChunkAndWeight).chunkData);
                    }
                }
                
            }
            foreach (var chunk in mandatoryChunks)
            {
                if (chunk.increaseChunkCount)
                {
                    result.Insert(0, chunk.chunkData);
                }
            }

            // The fallback applies only when all ten attempts ran and nothing, mandatory chunks
            // included, was added. A count of 0 skips the loop entirely and returns an empty list.
            if (c >= 10 && result.Count == 0)
            {
                if(levelInfo.securityChunk)
                    result.Add(levelInfo.securityChunk);
            }

            return result;
        }

        /// <summary>
        /// Walks nested AndOrObjectList and RandomListContainer nodes down to chunk entries. For an
        /// iconic sub-level, it disables chunks with no iconic weight; otherwise it disables chunks
        /// whose weight is all iconic. It only sets flags, and RenitTemporaryDisable clears them on
        /// the next call.
        /// </summary>
        void RecursivelyDisableNonRelevantEntry(ObjectContainer currentContainer, bool isIconic)
        {
            if (currentContainer is AndOrObjectList)
            {
                var andOrList = currentContainer as AndOrObjectList;
                for (int i = 0; i < andOrList.allAssets.Count; i++)
                {
                    RecursivelyDisableNonRelevantEntry(andOrList.allAssets[i], isIconic);
                }
                return;
            }
            if (currentContainer is RandomListContainer)
            {
                var rListC = currentContainer as RandomListContainer;
                RecursivelyDisableNonRelevantEntry(rListC.randomL.allAssets, isIconic);
                return;
            }
            var objectAndWeight = currentContainer as DALevelChunkManager.LevelChunkAndWeight;
            if (objectAndWeight != null && objectAndWeight.chunkData)
            {
                if ((isIconic ) ? (!objectAndWeight.chunkData.ContainsIconic) : (objectAndWeight.chunkData.ContainsOnlyIconic))
                {
                    objectAndWeight.TemporaryDisable = true;
                }
            }
        }
        
        /// <summary>
        /// Same traversal as the iconic filter, but it disables chunk entries whose category
        /// IsCategoryDisabled reports as used up.
        /// </summary>
        void RecursivelyDisableDependOnCategory(ObjectContainer currentContainer, DALevelInfo levelInfo)
        {
            if (currentContainer is AndOrObjectList)
            {
                var andOrList = currentContainer as AndOrObjectList;
                for (int i = 0; i < andOrList.allAssets.Count; i++)
                {
                    RecursivelyDisableDependOnCategory(andOrList.allAssets[i], levelInfo);
                }
                return;
            }
            if (currentContainer is RandomListContainer)
            {
                var rListC = currentContainer as RandomListContainer;
                RecursivelyDisableDependOnCategory(rListC.randomL.allAssets, levelInfo);
                return;
            }
            var objectAndWeight = currentContainer as DALevelChunkManager.LevelChunkAndWeight;
            if (objectAndWeight != null && objectAndWeight.chunkData)
            {
                if (levelInfo.IsCategoryDisabled(objectAndWeight.chunkData.category))
                {
                    objectAndWeight.TemporaryDisable = true;
                }
            }
        }
        
        /// <summary>
        /// A new Random per call from the current level seed, so each call replays the same
        /// sequence within a level.
        /// </summary>
        public Random GetRandom()
        {
            return new Random(LevelManager.singleton.GetCurrentLevelSeed());
        }
    }

    [Serializable]
    public class RestRoomInfo
    {
        public AssetReferenceLevelGenDescriptor descriptor;
        public LevelSoundData levelSoundData;
    }

    [Serializable]
    public class DALevelTransision
    {
        [DALevelInfoAttribute() ]
        public string levelName = "";
    }

    #endregion

    #region RelatedToDrawer

    /// <summary>
    /// Alternates list row backgrounds: even indices get firstColor and odd indices get
    /// secondColor; EndDrawListElement restores white.
    /// </summary>
    private void BeginDrawListElement(int index)
    {
        GUI.backgroundColor = (index % 2 == 0) ? firstColor : secondColor;
    }

    private void EndDrawListElement(int index)
    {
        GUI.backgroundColor = Color.white;
    }


    #endregion

    
}

/// <summary>
/// Marker attribute with no members, applied to string fields that hold level names.
/// </summary>
public class DALevelInfoAttribute : PropertyAttribute
{
    
}
