using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the state of the level being played for the save: where the player stands, in which
/// room, the state of each saved level object and the saved sound parameters. A level loaded
/// after DontClearOnNextLoad gets that state back; any other level starts without it.
/// </summary>
public class CurrentLevelSaveDataManager : SingletonMagic<CurrentLevelSaveDataManager>
{
    [Serializable]
    public class LevelSaveData : ISaveCallbackReceiver
    {
        public string levelName;
        public Vector3 playerPosition;
        public int playerPositionRoomIndex = -1;
        public int playerPositionRoomLayoutIndex = -1;
        public Dictionary<string, float> soundParams = new Dictionary<string, float>();
        public Dictionary<string, SaveIdentifierHolder.GPESaveData> levelObjects = new Dictionary<string, SaveIdentifierHolder.GPESaveData>();

        /// <summary>
        /// The first room of the graph, or no room recorded.
        /// </summary>
        public bool IsInFirstLevelRoom()
        {
            return playerPositionRoomIndex <= 0;
        }

        public void OnBeforeSave()
        {
            foreach (SaveIdentifierHolder.GPESaveData objectData in levelObjects.Values)
                objectData?.OnBeforeSave();
        }

        public void OnAfterLoad()
        {
            foreach (SaveIdentifierHolder.GPESaveData objectData in levelObjects.Values)
                objectData?.OnAfterLoad();
        }
    }

    public LevelSaveData data;

    /// <summary>
    /// The room the player is in, as the room tracking of the level reports it (-1: none).
    /// </summary>
    public int currentRoomIndex = -1;
    public int currentRoomLayoutIndex = -1;

    public bool DontClearOnNextLoad { get; set; }

    /// <summary>
    /// Raised for each saved sound parameter when ApplySavedSoundParams gives it back; the sound
    /// code of the level sets it on what plays.
    /// </summary>
    public event Action<string, float> OnSoundParamApplied;

    public override void Awake()
    {
        base.Awake();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected override void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        base.OnDestroy();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single)
        {
            if (!DontClearOnNextLoad)
            {
                data = null;
                currentRoomIndex = -1;
                currentRoomLayoutIndex = -1;
            }
            DontClearOnNextLoad = false;
        }
        ApplyLevelObjects();
    }

    /// <summary>
    /// Copies the live level into data; without a spawned player the last data stays.
    /// </summary>
    public LevelSaveData FillLevelData()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return data;

        data ??= new LevelSaveData();
        data.levelName = PlayerData.instance?.GetCurrentLevel(0);
        data.playerPosition = player.transform.position;
        data.playerPositionRoomIndex = currentRoomIndex;
        data.playerPositionRoomLayoutIndex = currentRoomLayoutIndex;

        foreach (SaveIdentifierHolder holder in FindObjectsOfType<SaveIdentifierHolder>())
        {
            foreach (ILevelSaved saved in holder.GetComponents<ILevelSaved>())
            {
                SaveIdentifierHolder.GPESaveData objectData = saved.FillSavableData();
                if (objectData != null)
                    data.levelObjects[holder.Identifier] = objectData;
            }
        }
        return data;
    }

    /// <summary>
    /// Takes the level state of a loaded slot; it is given to the level that loads next only if
    /// DontClearOnNextLoad is set.
    /// </summary>
    public void ApplyLevelData(LevelSaveData savedData)
    {
        data = savedData;
        currentRoomIndex = data != null ? data.playerPositionRoomIndex : -1;
        currentRoomLayoutIndex = data != null ? data.playerPositionRoomLayoutIndex : -1;
    }

    private void ApplyLevelObjects()
    {
        if (data == null || data.levelObjects.Count == 0)
            return;

        foreach (SaveIdentifierHolder holder in FindObjectsOfType<SaveIdentifierHolder>())
        {
            if (!data.levelObjects.TryGetValue(holder.Identifier, out SaveIdentifierHolder.GPESaveData objectData))
                continue;
            foreach (ILevelSaved saved in holder.GetComponents<ILevelSaved>())
                saved.ApplySavableData(objectData);
        }
    }

    public void ApplySavedSoundParams()
    {
        if (data?.soundParams == null)
            return;
        foreach (KeyValuePair<string, float> param in data.soundParams)
            OnSoundParamApplied?.Invoke(param.Key, param.Value);
    }
}
