using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;

/// <summary>
/// Loads the saves at start and writes them on request. The system file (options, achievements,
/// data shared by the slots) is written at every save, the current slot's file when a slot is
/// being played; files are under Application.persistentDataPath.
/// </summary>
public abstract class SaveManager : SingletonNoEdit<SaveManager>
{
    /// <summary>
    /// Saves asked for while this is off are skipped, unless forced.
    /// </summary>
    public bool saveEnabled = true;
    public bool systemFirstLoadDone;
    public bool firstLoadDone;

    private MultiSlotSavedData allSavedData;
    private SystemSaveData systemSavedData;

    /// <summary>
    /// The MultiSlotSavedData subclass of this game.
    /// </summary>
    public abstract Type AllSavedDataType { get; }

    public MultiSlotSavedData AllSavedData => allSavedData ??= (MultiSlotSavedData)Activator.CreateInstance(AllSavedDataType);

    public SystemSaveData SystemSavedData => systemSavedData ??= new SystemSaveData();

    /// <summary>
    /// True from a cloud conflict reported by the platform until the player picks a save.
    /// </summary>
    public bool IsInSaveConflict { get; private set; }

    public static MultiSlotSavedData GetAllSavedData()
    {
        return singleton != null ? singleton.AllSavedData : null;
    }

    public static SystemSaveData GetSystemSavedData()
    {
        return singleton != null ? singleton.SystemSavedData : null;
    }

    public override void Awake()
    {
        base.Awake();
        LoadSystemSave();
    }

    public virtual void Start()
    {
        if (!firstLoadDone)
        {
            LoadNormalSave();
            CheckCloudSave();
        }
    }

    /// <summary>
    /// Writes the system file and, when a slot is being played, that slot's file, then calls
    /// onSaveDone. force writes even while saveEnabled is off.
    /// </summary>
    public static void SaveNormalSave(Action onSaveDone = null, bool force = false)
    {
        SaveManager manager = singleton;
        if (manager == null || (!manager.saveEnabled && !force))
            return;

        try
        {
            manager.AllSavedData.WriteCurrentSlotFile();
            manager.AllSavedData.WriteSystemFile(manager.SystemSavedData);
        }
        catch (Exception e)
        {
            Magic.Helpers.MagicDebug.DebugLogException(e);
            return;
        }
        onSaveDone?.Invoke();
    }

    /// <summary>
    /// Reads the slot files, then the system file, into the saved data objects. The slots' data
    /// reaches the game only when a slot is applied (MultiSlotSavedData.ApplySlotSaveData).
    /// </summary>
    public static void LoadNormalSave()
    {
        SaveManager manager = singleton;
        if (manager == null)
            return;

        manager.AllSavedData.ReadSlotFiles();
        manager.LoadSystemSave();
        manager.firstLoadDone = true;
    }

    private void LoadSystemSave()
    {
        SystemSaveData loaded = AllSavedData.ReadSystemFile();
        if (loaded != null)
            systemSavedData = loaded;
        systemFirstLoadDone = true;
    }

    /// <summary>
    /// The local files whose cloud copy differs are a conflict, dated by the latest of each side:
    /// the copy the player picks is written over the other, and a picked cloud copy is read and
    /// applied again.
    /// </summary>
    private void CheckCloudSave()
    {
        List<string> differing = AllSavedData.FilePaths().Where(path => File.Exists(path) && SteamRemoteStorage.FileExists(Path.GetFileName(path))
            && !SteamRemoteStorage.FileRead(Path.GetFileName(path)).SequenceEqual(File.ReadAllBytes(path))).ToList();
        if (differing.Count == 0)
            return;
        DateTime localDate = differing.Max(path => File.GetLastWriteTime(path));
        DateTime cloudDate = differing.Max(path => SteamRemoteStorage.FileTime(Path.GetFileName(path)));
        ReportCloudSaveConflict(localDate, cloudDate, choice =>
        {
            foreach (string path in differing)
            {
                if (choice == SaveType.REMOTE)
                    File.WriteAllBytes(path, SteamRemoteStorage.FileRead(Path.GetFileName(path)));
                else
                    SteamRemoteStorage.FileWrite(Path.GetFileName(path), File.ReadAllBytes(path));
            }
            if (choice == SaveType.REMOTE)
            {
                LoadNormalSave();
                GameOption.LoadAllOptions();
            }
        });
    }

    /// <summary>
    /// Called when the platform's cloud copy and the local one differ: the player
    /// picks one in the conflict window and onChosen gets the choice.
    /// </summary>
    public void ReportCloudSaveConflict(DateTime localSaveDate, DateTime cloudSaveDate, Action<SaveType> onChosen)
    {
        IsInSaveConflict = true;
        OpenCloudSaveConflictWindow(localSaveDate, cloudSaveDate, choice =>
        {
            IsInSaveConflict = false;
            onChosen?.Invoke(choice);
        });
    }

    public abstract void OpenCloudSaveConflictWindow(DateTime localSaveDate, DateTime cloudSaveDate, Action<SaveType> callback);
}
