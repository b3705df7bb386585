using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// The run data of the players. allPlayersData is the datas list of the current gameplay slot
/// (BasicGameplaySlotData.ApplyDatas hands it over), so what is set here is what the slot saves.
/// </summary>
[Serializable]
public abstract class PlayerData
{
    public static PlayerData instance;

    public List<Data> allPlayersData = new List<Data>();

    [Serializable]
    public class CollectibleAndValue
    {
        public int val;
        /// <summary>-1: no maximum.</summary>
        public int max = -1;
    }

    /// <summary>
    /// A counter for each collectible type, by type index.
    /// </summary>
    [Serializable]
    public class CollectibleInfo
    {
        public CollectibleAndValue[] collectibleAndValues = new CollectibleAndValue[0];

        /// <summary>
        /// Makes a counter for every collectible that has an icon (at least the main currency and
        /// those that run statistics record); counters already there keep their values.
        /// </summary>
        public void Init()
        {
            int count = Mathf.Max(Mathf.Max(CollectibleType.GOLD, (int)ElementID.PRISM) + 1, SingletonSerializedScriptableObject<CollectibleSpritesList>.Instance.collectiblesSprites.Count);
            if (collectibleAndValues == null)
                collectibleAndValues = new CollectibleAndValue[0];
            if (collectibleAndValues.Length < count)
                Array.Resize(ref collectibleAndValues, count);
            for (int i = 0; i < collectibleAndValues.Length; i++)
                collectibleAndValues[i] ??= new CollectibleAndValue();
        }

        public void Reset()
        {
            collectibleAndValues = new CollectibleAndValue[0];
            Init();
        }
    }

    [Serializable]
    public class PlayerStatsData
    {
        /// <summary>0 until the player was saved once.</summary>
        public float currentMaxLife;
        public float currentLifeRatio;
    }

    /// <summary>
    /// One player's data in the slot. The player's flags are written as their IDs.
    /// </summary>
    [Serializable]
    public class Data : ISaveCallbackReceiver
    {
        public string currentLevel = "";
        /// <summary>
        /// The seed of the level being played, as the level manager set it.
        /// </summary>
        public int currentSeed;
        public float timer;
        public CollectibleInfo collectibles = new CollectibleInfo();
        public PlayerStatsData playerStatsData = new PlayerStatsData();

        [NonSerialized]
        public List<Flag> playerFlags = new List<Flag>();
        [SerializeField] private List<string> save_playerFlags;

        public Data()
        {
            collectibles.Init();
        }

        public virtual void Reset()
        {
        }

        public virtual void OnBeforeSave()
        {
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList(typeof(Flag), playerFlags, ref save_playerFlags, true);
        }

        public virtual void OnAfterLoad()
        {
            SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList(typeof(Flag), save_playerFlags, true, ref playerFlags);
            collectibles ??= new CollectibleInfo();
            collectibles.Init();
            playerStatsData ??= new PlayerStatsData();
        }
    }

    /// <summary>
    /// Adds one entry of this game's Data type to allPlayersData.
    /// </summary>
    public abstract void CreatePlayerData();

    /// <summary>
    /// Creates the entries up to playerIndex when they are missing.
    /// </summary>
    public Data GetPlayerData(int playerIndex = 0)
    {
        while (allPlayersData.Count <= playerIndex)
            CreatePlayerData();
        return allPlayersData[playerIndex];
    }

    /// <summary>
    /// Replaces the player's entry with a fresh one.
    /// </summary>
    public void ResetPlayerData(int playerIndex)
    {
        GetPlayerData(playerIndex);
        CreatePlayerData();
        allPlayersData[playerIndex] = allPlayersData[allPlayersData.Count - 1];
        allPlayersData.RemoveAt(allPlayersData.Count - 1);
        ReinitPlayerFlags(playerIndex);
    }

    /// <summary>
    /// Starts a new run: run collectibles, timer and the saved player state go back to zero for
    /// every player. fullReset also forgets the current level.
    /// </summary>
    public virtual void ResetAllPlayerData(bool fullReset = false)
    {
        for (int i = 0; i < allPlayersData.Count; i++)
        {
            Data data = allPlayersData[i];
            data.collectibles.Reset();
            data.timer = 0f;
            if (fullReset)
                data.currentLevel = "";
            data.Reset();
            ReinitPlayerFlags(i);
        }
    }

    /// <summary>
    /// Keeps the spawned player's flags and life in the data; nothing without that player.
    /// </summary>
    public virtual void SavePlayerFlags(int playerIndex = 0)
    {
        Data data = GetPlayerData(playerIndex);
        if (playerIndex >= PlayerSpawner.SpawnedPlayers.Count)
            return;

        MagicCustomController controller = PlayerSpawner.SpawnedPlayers[playerIndex].controller;
        data.playerFlags = new List<Flag>(controller.CurrentActiveFlags);
        if (controller.TryGetSpecificBehavior(out ClassicHealthManager healthManager))
        {
            data.playerStatsData.currentMaxLife = healthManager.CurrentMaxLife;
            data.playerStatsData.currentLifeRatio = healthManager.LifeRatio;
        }
    }

    public virtual void ReinitPlayerFlags(int playerIndex = 0)
    {
        Data data = GetPlayerData(playerIndex);
        data.playerFlags = new List<Flag>();
        data.playerStatsData = new PlayerStatsData();
    }

    /// <summary>
    /// Gives the saved flags back to the spawned player.
    /// </summary>
    public virtual void ApplySavedPlayerFlag(int playerIndex = 0)
    {
        Data data = GetPlayerData(playerIndex);
        if (playerIndex >= PlayerSpawner.SpawnedPlayers.Count || data.playerFlags == null)
            return;
        PlayerSpawner.SpawnedPlayers[playerIndex].controller.AddFlags(data.playerFlags);
    }

    public virtual void IncrementCollectibleCount(int playerIndex, int collectibleType, int incrementValue = 1)
    {
        CollectibleAndValue counter = GetPlayerData(playerIndex).collectibles.collectibleAndValues[collectibleType];
        counter.val += incrementValue;
        if (counter.max >= 0 && counter.val > counter.max)
            counter.val = counter.max;
    }

    public virtual void SpendCollectible(int playerIndex, int collectibleType, int spendValue = 1)
    {
        GetPlayerData(playerIndex).collectibles.collectibleAndValues[collectibleType].val -= spendValue;
    }

    public virtual int GetCollectibleCount(int playerIndex, int collectibleType)
    {
        return GetPlayerData(playerIndex).collectibles.collectibleAndValues[collectibleType].val;
    }

    /// <summary>
    /// The first player's count: the counters of a category are indexed by collectible type.
    /// </summary>
    public int GetCollectibleCount(CollectibleCategory.ECategory category, int collectibleType)
    {
        return GetCollectibleCount(0, collectibleType);
    }

    /// <summary>
    /// The first player's count of one counter, souls unless told otherwise.
    /// </summary>
    public int GetCollectibleCount(ElementID collectibleType = ElementID.SOULARY)
    {
        return GetCollectibleCount(0, (int)collectibleType);
    }

    public bool HasEnoughCollectible(int playerIndex, int collectibleType, int value)
    {
        return GetCollectibleCount(playerIndex, collectibleType) >= value;
    }

    public virtual void SetCollectibleMax(int playerIndex, int collectibleType, int maxVal)
    {
        GetPlayerData(playerIndex).collectibles.collectibleAndValues[collectibleType].max = maxVal;
    }

    public virtual int GetCollectibleMaxCount(int playerIndex, int collectibleType)
    {
        return GetPlayerData(playerIndex).collectibles.collectibleAndValues[collectibleType].max;
    }

    /// <summary>
    /// A bought item that the game keeps in an inventory; this game has none.
    /// </summary>
    public virtual void AddNewItemInInventory(int playerIndex, BuyableItem b)
    {
    }

    public virtual void SetCurrentLevel(string levelName, int playerIndex = 0)
    {
        GetPlayerData(playerIndex).currentLevel = levelName;
    }

    public virtual string GetCurrentLevel(int playerIndex = 0)
    {
        return GetPlayerData(playerIndex).currentLevel;
    }

    public void SaveRunTimer(float timer, int playerIndex = 0)
    {
        GetPlayerData(playerIndex).timer = timer;
    }

    public float GetCurrentRunTime(int playerIndex = 0)
    {
        return GetPlayerData(playerIndex).timer;
    }
}
