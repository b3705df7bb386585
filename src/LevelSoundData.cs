/*
 * Drives per-level audio. OnEnterLevel loads the level's FMOD banks, and OnQuitLevel runs the quit
 * actions and unloads those banks. For sub-levels, the descriptor entry's soundPresset selects
 * presets from chunkPressets by name. OnEnterSubLevel loads their banks and queues their enter
 * actions in enterChunkAction. Action then runs onEnterLevel followed by the queued actions, and
 * empties the queue. OnQuitSubLevel runs quit actions and unloads banks at once.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class LevelSoundData : GameData
{
    public GameAction[] onEnterLevel;

    public GameAction[] onQuitLevel;

    public ChunkSoundData[] chunkPressets;
    private List<GameAction> enterChunkAction = new List<GameAction>();

    public List<SoundBankData> specificToLevelBank = new List<SoundBankData>();
    
    /// <summary>
    /// Only loads banks; the onEnterLevel actions run later in Action.
    /// </summary>
    public void OnEnterLevel(MagicBehavior caller = null)
    {
        for (int i = 0; i < specificToLevelBank.Count; i++)
        {
            specificToLevelBank[i].Load();
        }
    }

    /// <summary>
    /// Clearing after execution means queued chunk actions run once, even if Action is called
    /// again.
    /// </summary>
    public void Action(MagicBehavior caller = null)
    {
        if (onEnterLevel != null)
            onEnterLevel.Execute(caller);
        if (enterChunkAction != null)
        {
            enterChunkAction.Execute(caller);
            enterChunkAction.Clear();
        } 
    }

    public void OnQuitLevel(MagicBehavior caller)
    {
        if (onQuitLevel != null)
            onQuitLevel.Execute(caller);
        for (int i = 0; i < specificToLevelBank.Count; i++)
        {
            specificToLevelBank[i].Unload();
        }
    }

    /// <summary>
    /// Clears the queue first, so enter actions not yet run by Action are dropped. Every preset
    /// whose name matches is queued. Its banks load only when onEnterChunk is non-null.
    /// </summary>
    public void OnEnterSubLevel(MagicBehavior caller, LevelChunkData chunkData,
        Magic.Generator.AssetReferenceLevelGenDescriptor gendescriptor)
    {
        if(chunkData == null)
            return;
        var genDescInfo = chunkData.GetDescriptorInfoAssociatedTo(gendescriptor);
        if (genDescInfo == null)
            return;
        
        enterChunkAction.Clear();
        for (int i = 0; i < chunkPressets.Length; i++)
        {
            if (chunkPressets[i].name == genDescInfo.soundPresset)
            {
                if (chunkPressets[i].onEnterChunk != null)
                {
                    enterChunkAction.AddRange(chunkPressets[i].onEnterChunk);
                    for (int j = 0; j < chunkPressets[i].specificBanks.Count; j++)
                    {
                        chunkPressets[i].specificBanks[j].Load();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Quit actions run immediately, and a matching preset's banks are unloaded only when its
    /// onQuitChunk is non-null.
    /// </summary>
    public void OnQuitSubLevel(MagicBehavior caller, LevelChunkData chunkData,
        Magic.Generator.AssetReferenceLevelGenDescriptor gendescriptor)
    {
        if(chunkData == null)
            return;
        var genDescInfo = chunkData.GetDescriptorInfoAssociatedTo(gendescriptor);
        if (genDescInfo == null)
            return;
        
        for (int i = 0; i < chunkPressets.Length; i++)
        {
            if (chunkPressets[i].name == genDescInfo.soundPresset)
            {
                if (chunkPressets[i].onQuitChunk != null)
                {
                    chunkPressets[i].onQuitChunk.Execute(caller);

                    for (int j = 0; j < chunkPressets[i].specificBanks.Count; j++)
                    {
                        chunkPressets[i].specificBanks[j].Unload();
                    }
                }
            }
        }
    }


    #region SubClass

    [Serializable]
    public class ChunkSoundData
    {
        public string name;
        public GameAction[] onEnterChunk;
        public GameAction[] onQuitChunk;

        public List<SoundBankData> specificBanks = new List<SoundBankData>();
    }

    [Serializable]
    public class SoundBankData
    {
        [BankRef]
        public string bank;

        /// <summary>
        /// A null or empty bank name is skipped; the false argument tells FMOD not to preload
        /// sample data.
        /// </summary>
        public void Load()
        {
            if (!String.IsNullOrEmpty(bank))
            {
                RuntimeManager.LoadBank(bank, false);
            }
        }

        public void Unload()
        {
            if (!String.IsNullOrEmpty(bank))
            {
                RuntimeManager.UnloadBank(bank);
            }
        }
    }

    #endregion
}
