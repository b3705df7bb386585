using System;
using System.Collections.Generic;

/// <summary>
/// One gameplay slot: the players' data, the state of the level being played and when it was
/// last saved. Subclasses add what their managers keep.
/// </summary>
[Serializable]
public abstract class BasicGameplaySlotData : ISaveCallbackReceiver
{
    public List<PlayerData.Data> datas = new List<PlayerData.Data>();
    public DateTime lastSave;
    public CurrentLevelSaveDataManager.LevelSaveData levelData;
    /// <summary>
    /// The savable IDs of GlobalDataModifierManager.PermanentModifiers, which outlive the runs.
    /// </summary>
    public List<string> permanentModifiers = new List<string>();

    public abstract int DefaultPlayerDataCount { get; }
    /// <summary>
    /// The PlayerData.Data subclass of this game.
    /// </summary>
    public abstract Type PlayerDataDataType { get; }

    /// <summary>
    /// True when this is the data of the slot being played.
    /// </summary>
    public bool IsCurrentSlotSave => SaveManager.GetAllSavedData()?.GetCurrentSlotData<BasicGameplaySlotData>() == this;

    protected BasicGameplaySlotData()
    {
        for (int i = 0; i < DefaultPlayerDataCount; i++)
            datas.Add((PlayerData.Data)Activator.CreateInstance(PlayerDataDataType));
    }

    /// <summary>
    /// Takes the live state into this slot before it is written.
    /// </summary>
    public virtual void FillDatas()
    {
        lastSave = DateTime.Now;
        if (PlayerData.instance != null)
            datas = PlayerData.instance.allPlayersData;
        if (CurrentLevelSaveDataManager.singleton != null)
            levelData = CurrentLevelSaveDataManager.singleton.FillLevelData();
        if (GlobalDataModifierManager.singleton != null)
            ScriptableSaveDatabase.Instance.GetSavableIDsFromScriptableList(typeof(GlobalDataModifier), GlobalDataModifierManager.singleton.PermanentModifiers, ref permanentModifiers, true);
    }

    /// <summary>
    /// Hands this slot's state to the live game after the slot is chosen.
    /// </summary>
    public virtual void ApplyDatas()
    {
        if (PlayerData.instance != null)
            PlayerData.instance.allPlayersData = datas;
        if (CurrentLevelSaveDataManager.singleton != null)
            CurrentLevelSaveDataManager.singleton.ApplyLevelData(levelData);
        // The permanent modifiers held are those of the slot, in place of any held before.
        if (GlobalDataModifierManager.singleton != null)
        {
            foreach (GlobalDataModifier modifier in GlobalDataModifierManager.singleton.PermanentModifiers.ToArray())
                GlobalDataModifierManager.singleton.RemoveModifier(modifier);
            List<GlobalDataModifier> modifiers = null;
            ScriptableSaveDatabase.Instance.GetScriptableReferencesFromSavableIDList(typeof(GlobalDataModifier), permanentModifiers, true, ref modifiers);
            foreach (GlobalDataModifier modifier in modifiers)
                GlobalDataModifierManager.singleton.AddModifier(modifier);
        }
    }

    public virtual void OnBeforeSave()
    {
        for (int i = 0; i < datas.Count; i++)
            datas[i]?.OnBeforeSave();
        levelData?.OnBeforeSave();
    }

    public virtual void OnAfterLoad()
    {
        for (int i = 0; i < datas.Count; i++)
            datas[i]?.OnAfterLoad();
        levelData?.OnAfterLoad();
    }
}
