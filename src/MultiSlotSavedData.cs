using System;
using System.Collections.Generic;
using System.IO;
using Sirenix.Serialization;

/// <summary>
/// Everything the game saves: SlotCount gameplay slots, one file each, and the data shared by
/// the slots, written with the system data. A file is a container of objects written one after
/// the other (WriteNextSaveData) and read back in the same order (ReadNextSaveData). The assets
/// an object refers to are written as savable IDs and found again through ScriptableSaveDatabase.
/// </summary>
public abstract class MultiSlotSavedData
{
    private class SavedObject
    {
        public byte[] bytes;
        public List<string> assetTypes = new List<string>();
        public List<string> assetIDs = new List<string>();
    }

    private const string FileTag = "MAGICSAVE1";

    private BasicGameplaySlotData[] slots;
    private readonly List<SavedObject> container = new List<SavedObject>();
    private int readPosition;

    public abstract int SlotCount { get; }
    public abstract Type SaveSlotDataType { get; }

    /// <summary>
    /// The slot being played; -1 while none is chosen.
    /// </summary>
    public int CurrentSlot { get; set; } = -1;

    private BasicGameplaySlotData[] Slots => slots ??= new BasicGameplaySlotData[SlotCount];

    /// <summary>
    /// Null when the slot is empty.
    /// </summary>
    public T GetSlotData<T>(int slot) where T : BasicGameplaySlotData
    {
        return slot >= 0 && slot < Slots.Length ? Slots[slot] as T : null;
    }

    public T GetCurrentSlotData<T>() where T : BasicGameplaySlotData
    {
        return GetSlotData<T>(CurrentSlot);
    }

    /// <summary>
    /// Puts a new slot with default data in place of the slot's data.
    /// </summary>
    public void ResetSlotData(int slot)
    {
        Slots[slot] = (BasicGameplaySlotData)Activator.CreateInstance(SaveSlotDataType);
    }

    public void ApplySlotSaveData(int slot)
    {
        Slots[slot]?.ApplyDatas();
    }

    /// <summary>
    /// Empties the slot; deleteFile also removes its file, so the slot stays empty after the
    /// next start.
    /// </summary>
    public void DeleteSlotData(int slot, bool deleteFile)
    {
        Slots[slot] = null;
        if (deleteFile && File.Exists(SlotFilePath(slot)))
            File.Delete(SlotFilePath(slot));
        if (deleteFile)
            Steamworks.SteamRemoteStorage.FileDelete(Path.GetFileName(SlotFilePath(slot)));
    }

    /// <summary>
    /// Writes the current slot: its index, then the slot data once it has taken the live state.
    /// With slot -1 only the data shared by the slots is written: the index -1 and the global
    /// flags.
    /// </summary>
    public virtual void FillSaveDataContainer()
    {
        BasicGameplaySlotData slotData = GetCurrentSlotData<BasicGameplaySlotData>();
        if (slotData == null)
        {
            WriteNextSaveData(-1);
            List<string> flagIds = GlobalFlagsHandler.singleton != null ? new List<string>(GlobalFlagsHandler.singleton.UnlockedFlagIds) : new List<string>();
            WriteNextSaveData(flagIds);
            return;
        }

        WriteNextSaveData(CurrentSlot);
        slotData.FillDatas();
        WriteNextSaveData(slotData);
    }

    /// <summary>
    /// The data written with the system data, which the save manager has already put first.
    /// </summary>
    public virtual void FillSystemSaveDataContainer(SystemSaveData systemDataToSave)
    {
        int rememberCurSlot = CurrentSlot;
        CurrentSlot = -1;
        FillSaveDataContainer();
        CurrentSlot = rememberCurSlot;
    }

    /// <summary>
    /// Reads what FillSaveDataContainer wrote, in the same order.
    /// </summary>
    protected virtual void EffectiveReadSaveData()
    {
        int slot = ReadNextSaveData<int>();
        if (slot < 0)
        {
            List<string> flagIds = ReadNextSaveData<List<string>>();
            if (flagIds != null && GlobalFlagsHandler.singleton != null)
                GlobalFlagsHandler.singleton.SetUnlockedFlagIds(flagIds);
            return;
        }

        BasicGameplaySlotData slotData = ReadNextSaveData<BasicGameplaySlotData>();
        if (slot < Slots.Length)
            Slots[slot] = slotData;
    }

    /// <summary>
    /// Serializes the object as the next one of the container; a save callback receiver is told
    /// first.
    /// </summary>
    protected void WriteNextSaveData(object data)
    {
        if (data is ISaveCallbackReceiver receiver)
            receiver.OnBeforeSave();

        SavedObject saved = new SavedObject();
        saved.bytes = SerializationUtility.SerializeValue(data, DataFormat.JSON, out List<UnityEngine.Object> assets);
        foreach (UnityEngine.Object asset in assets)
        {
            saved.assetTypes.Add(asset != null ? asset.GetType().FullName + ", " + asset.GetType().Assembly.GetName().Name : "");
            saved.assetIDs.Add(asset != null ? SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(asset.GetType(), asset) : "");
        }
        container.Add(saved);
    }

    /// <summary>
    /// The next object of the container, or default(T) past its end (an older save); a save
    /// callback receiver is told after reading.
    /// </summary>
    protected T ReadNextSaveData<T>()
    {
        if (readPosition >= container.Count)
            return default;

        SavedObject saved = container[readPosition++];
        List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
        for (int i = 0; i < saved.assetIDs.Count; i++)
        {
            Type type = string.IsNullOrEmpty(saved.assetTypes[i]) ? null : Type.GetType(saved.assetTypes[i]);
            assets.Add(type == null ? null : SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(type, saved.assetIDs[i]));
        }

        T data;
        try
        {
            data = SerializationUtility.DeserializeValue<T>(saved.bytes, DataFormat.JSON, assets);
        }
        catch (Exception e)
        {
            Magic.Helpers.MagicDebug.DebugLogException(e);
            return default;
        }
        if (data is ISaveCallbackReceiver receiver)
            receiver.OnAfterLoad();
        return data;
    }

    public static string SlotFilePath(int slot)
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, "slot" + slot + ".sav");
    }

    /// <summary>The system file, then each slot's file.</summary>
    public IEnumerable<string> FilePaths()
    {
        yield return SystemFilePath;
        for (int slot = 0; slot < SlotCount; slot++)
            yield return SlotFilePath(slot);
    }

    public static string SystemFilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "system.sav");

    /// <summary>
    /// Writes the system data, then FillSystemSaveDataContainer's objects, to the system file.
    /// </summary>
    public void WriteSystemFile(SystemSaveData systemData)
    {
        container.Clear();
        WriteNextSaveData(systemData);
        FillSystemSaveDataContainer(systemData);
        WriteContainer(SystemFilePath);
    }

    /// <summary>
    /// Writes the current slot to its file; nothing while no slot is chosen.
    /// </summary>
    public void WriteCurrentSlotFile()
    {
        if (GetCurrentSlotData<BasicGameplaySlotData>() == null)
            return;
        container.Clear();
        FillSaveDataContainer();
        WriteContainer(SlotFilePath(CurrentSlot));
    }

    /// <summary>
    /// Null when there is no system file yet.
    /// </summary>
    public SystemSaveData ReadSystemFile()
    {
        if (!ReadContainer(SystemFilePath))
            return null;
        SystemSaveData systemData = ReadNextSaveData<SystemSaveData>();
        EffectiveReadSaveData();
        return systemData;
    }

    /// <summary>
    /// Reads every slot file; a slot without a file is empty.
    /// </summary>
    public void ReadSlotFiles()
    {
        for (int slot = 0; slot < Slots.Length; slot++)
        {
            Slots[slot] = null;
            if (ReadContainer(SlotFilePath(slot)))
                EffectiveReadSaveData();
        }
    }

    /// <summary>
    /// Written to a temporary file first, so a failed write leaves the last save whole; the
    /// platform's cloud gets a copy.
    /// </summary>
    private void WriteContainer(string path)
    {
        string temporaryPath = path + ".tmp";
        using (BinaryWriter writer = new BinaryWriter(File.Create(temporaryPath)))
        {
            writer.Write(FileTag);
            writer.Write(container.Count);
            foreach (SavedObject saved in container)
            {
                writer.Write(saved.bytes.Length);
                writer.Write(saved.bytes);
                writer.Write(saved.assetIDs.Count);
                for (int i = 0; i < saved.assetIDs.Count; i++)
                {
                    writer.Write(saved.assetTypes[i]);
                    writer.Write(saved.assetIDs[i]);
                }
            }
        }
        File.Move(temporaryPath, path, true);
        container.Clear();
        Steamworks.SteamRemoteStorage.FileWrite(Path.GetFileName(path), File.ReadAllBytes(path));
    }

    private bool ReadContainer(string path)
    {
        container.Clear();
        readPosition = 0;
        if (!File.Exists(path))
            return false;

        try
        {
            using BinaryReader reader = new BinaryReader(File.OpenRead(path));
            if (reader.ReadString() != FileTag)
                return false;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                SavedObject saved = new SavedObject();
                saved.bytes = reader.ReadBytes(reader.ReadInt32());
                int assetCount = reader.ReadInt32();
                for (int j = 0; j < assetCount; j++)
                {
                    saved.assetTypes.Add(reader.ReadString());
                    saved.assetIDs.Add(reader.ReadString());
                }
                container.Add(saved);
            }
            return true;
        }
        catch (Exception e)
        {
            Magic.Helpers.MagicDebug.DebugLogException(e);
            container.Clear();
            return false;
        }
    }
}
