using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using DefaultNamespace.General;
using Magic.Gameplay.GameRunEvents;
using Magic.Generator;
using Magic.Helpers;
using Magic.UI;


/// <summary>
/// Manage the UI / input related to "Save Slot Selector" in "Start Menu".
/// </summary>
public class SaveSlotSelectorUI : UIModule
{
    public SplashScreen splashScreen;

    public SaveSlotUI[] saveSlots;

    public DemoLaunchIntroVideo videoIntro;

    /// <summary>
    /// Title for delete pop up
    /// </summary>
    [I2Term]
    public string deleteTitleTerm;
    /// <summary>
    /// Description for delete pop up
    /// </summary>
    [I2Term]
    public string deleteDescTerm;


    /// <summary>
    /// The action that executes when validating on an new save (yet to be created).
    /// </summary>
    public GameAction[] onValidateEmptySlotActions;

    /// <summary>
    /// The action that executes when validating on an existing save.
    /// </summary>
    public GameAction[] onValidateExistingSlotActions;

    /// <summary>
    /// The action that executes when the selected slot changes.
    /// </summary>
    public GameAction[] onChangeSlotActions;

    /// <summary>
    /// The action that executes when trying to destroy a save file for the first time.
    /// </summary>
    public GameAction[] onTryDeleteSlotActions;

    /// <summary>
    /// The action that executes when a save file is deleted.
    /// </summary>
    public GameAction[] onDeleteSlotActions;

    /// <summary>
    /// The action that executes when the deletion of a save file is cancelled.
    /// </summary>
    public GameAction[] onCancelDeleteSlotActions;
    

    public float loadDelay = 1f;

    private int selectedSlotId;
    protected bool disableInput;
    protected float disableInputTimer;

    public int CurrentSelectedSlot { get; private set; }

    protected AssetReferenceLevelGenDescriptor levelToLoad;
    protected LevelSoundData levelSoundDataToLoad;

    public override void Awake()
    {
        base.Awake();
    }

    public void OnEnable()
    {
        // Runs one frame later so the event system is ready. Clearing the selection first makes
        // the following call register as a fresh selection of slot 0 even if it was already
        // selected. CurrentSelectedSlot is reset to -1 so that this first selection does not fire
        // onChangeSlotActions.
        MagicUtility.RunAfter(() =>
        {
            CurrentSelectedSlot = -1;
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(saveSlots[0].gameObject);
        }, Time.unscaledDeltaTime);

        // Input stays blocked for 0.3 s of unscaled time after enabling, so a button press still
        // held from the previous menu is not read here. Update counts this down and clears the
        // flag.
        disableInput = true;
        disableInputTimer = 0.3f;
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // CurrentSlot is set to -1 before LoadNormalSave, so that load is not tied to any slot
        // while the player is still choosing one.
        MultiSlotSavedData save = SaveManager.GetAllSavedData() as MultiSlotSavedData;
        save.CurrentSlot = -1;
        SaveManager.LoadNormalSave();

        FillSlotInfo();
    }

    private void FillSlotInfo()
    {
        MultiSlotSavedData save = SaveManager.GetAllSavedData() as MultiSlotSavedData;
        for (int i = 0; i < saveSlots.Length; i++)
        {
            // Slot i of the UI shows save slot i. A null result means the slot is empty (see
            // SaveSlotUI.FillInfo).
            saveSlots[i].FillInfo(save.GetSlotData<DA_GameplayDatasSave>(i));
        }
    }

    public void OnSelectSlot(int slotID)
    {
        if (disableInput)
        {
            return;
        }

        if (saveSlots[slotID].IsEmpty)
        {
            if (onValidateEmptySlotActions != null)
            {
                for (int i = 0; i < onValidateEmptySlotActions.Length; i++)
                {
                    onValidateEmptySlotActions[i].Action(this);
                }
            }
        }
        else
        {
            if (onValidateExistingSlotActions != null)
            {
                for (int i = 0; i < onValidateExistingSlotActions.Length; i++)
                {
                    onValidateExistingSlotActions[i].Action(this);
                }
            }
        }

        // Input is locked for the rest of the load. The timer is not touched, so if it has already
        // reached 0, Update never clears the flag again.
        disableInput = true;
        // DoLoading reads this value later, after the fade or the intro video has finished.
        selectedSlotId = slotID;
        if (saveSlots[slotID].IsEmpty)
        {
            videoIntro.gameObject.SetActive(true);
            // For a new game, the intro video plays before loading starts. The handler is added on
            // every call and is never removed in this class.
            videoIntro.OnVideoEnd += BeginLoadTransition;
        }
        else
        {
            BeginLoadTransition();
        }
    }

    /// <summary>
    /// Picks what to load for a resumed save: the rest room, the lobby, or a specific sub-level
    /// chunk. When the sub-level has chunk data, the chunk is chosen by its saved name first, with
    /// a random pick as the fallback.
    /// </summary>
    protected virtual void SetUpLevelToLoad(string levelName, DeathApPlayerData.SubLevelInfo subLevelInfo)
    {
        if (DALevelManager.singleton.IsInRestRoom())
        {
            levelToLoad = DALevelManager.Instance.data.restRoomScene[0].descriptor;
            levelSoundDataToLoad = DALevelManager.Instance.data.restRoomScene[0].levelSoundData;
        }
        else if(DALevelManager.singleton.IsInLobby())
        {
            levelToLoad = DALevelManager.Instance.data.lobbyDescriptor;
            levelSoundDataToLoad = DALevelManager.Instance.data.levelSoundData;
        }
        else
        {
            // if this level has data
            DALevelManagerData.DALevelInfo levelInfo = DALevelManager.Instance.data.GetLevelInfo(levelName);
            // Writes the saved category status into the shared level info before any chunk is
            // chosen.
            levelInfo.categoryStatus = subLevelInfo.categoryStatus;
            if (subLevelInfo.subLevelChunkData != null)
            {
                AssetReferenceLevelGenDescriptor genDesc = null;
                if (!string.IsNullOrEmpty(subLevelInfo.selectedChunkName))
                {
                    genDesc = subLevelInfo.subLevelChunkData.GetLevelGenDesc(subLevelInfo.selectedChunkName);
                }

                if (genDesc == null)
                {
                    // Fallback when there is no saved chunk name, or that name does not resolve to
                    // a chunk.
                    genDesc = subLevelInfo.subLevelChunkData.GetRandomLevelGenDesc(subLevelInfo.subLevelIndex, levelInfo.IsSubLevelIconic(subLevelInfo.subLevelIndex));
                }

                // The chosen chunk is stored back on the sub-level info, so the loaded level and
                // the saved state agree.
                subLevelInfo.chunkGenDesc = genDesc;
                levelToLoad = genDesc;
                levelSoundDataToLoad = levelInfo.levelSoundData;
            }
            else
            {
                levelToLoad = levelInfo.descriptor;
                levelSoundDataToLoad = null;
            }
        }
    }
    
    /// <summary>
    /// Sets up a fresh run for an empty slot: reset the run, seed it, pick the first sub-level,
    /// register the run start, apply level actions and count one more run.
    /// </summary>
    private void SetupProofOfConcept()
    {
        // Game Reset
        DALevelManager.singleton.StartNewRun(false);

        // Set Data
        DeathApPlayerData.Instance.SetInitialSeed(LevelGenerator.Instance.GetSettings.seed);
        DALevelManagerData.DALevelInfo levelInfo = DALevelManager.Instance.data.GetProofOfConceptLevel();
        LevelChunkData subLevelData = levelInfo.GetFirstSubLevel();
        PlayerData.instance.SetCurrentLevel(levelInfo.levelName);
        LevelChunkData.GenDescriptorInfo genDescInfo = subLevelData?.GetRandomLevelGenInfo(0, levelInfo.IsSubLevelIconic(0));
        // The chunk resolved here is the one loaded below, so it matches the saved sub-level info.
        AssetReferenceLevelGenDescriptor genDesc = subLevelData?.GetLevelGenDescFromGenDescriptorInfo(genDescInfo);
        DeathApPlayerData.Instance.SetCurrentSubLevelInfo(0, subLevelData, genDescInfo, levelInfo.categoryStatus);
        
        // Set up the level to load
        levelToLoad = subLevelData ? genDesc : levelInfo.descriptor;
        levelSoundDataToLoad = levelInfo.levelSoundData;

        // This game run is a new one. Register end corresponding init
        GameRunManager.singleton.StartRun();
        BeforeElevatorManager.singleton.StartRun();

        // Add player actions
        DALevelManager.Instance.ApplyLevelActions(DALevelManager.Instance.data.proofOfConceptLevel);
        // The run count starts from the slot data that was reset and applied in DoLoading, so a
        // new slot ends up with its reset count plus one.
        PersistentGameData.instance.allData.runCount++;
    }

    public void Update()
    {
        // Input logic
        if (disableInput && disableInputTimer != 0f)
        {
            // Uses unscaled time, so the countdown still runs while the game is paused. A timer
            // already at exactly 0 leaves disableInput set permanently.
            disableInputTimer -= Time.unscaledDeltaTime;
            if (disableInputTimer <= 0f)
            {
                disableInput = false;
                disableInputTimer = 0f;
            }
        }

        // Return
        if (!disableInput && ReInput.players.GetPlayer(0).GetButtonDown((int)UserAction.Cancel))
        {
            // turn off UI
            HideUI(false);
            disableInput = true;
            // tell splashscreen to change again
            splashScreen.BackFromSubMenu(0);
        }
        else if(!disableInput && ReInput.players.GetPlayer(0).GetButtonDown((int)UserAction.RecordTraining))
        {
            // Delete is mapped to the RecordTraining button. CurrentSelectedSlot can still be -1
            // here if no slot has been reported yet.
            DeleteSaveSlot(CurrentSelectedSlot);
        }
    }

    /// <summary>
    /// Called when a slot gains focus. Change actions are skipped on the first report after
    /// OnEnable, while the previous slot is -1, and while input is disabled.
    /// </summary>
    public void UpdateSelectedSLot(int slotID)
    {
        if(CurrentSelectedSlot != -1)
        {
            if (slotID != CurrentSelectedSlot) // works even if newslot is -1
            {
                if (!disableInput && onChangeSlotActions != null)
                {
                    for (int i = 0; i < onChangeSlotActions.Length; i++)
                    {
                        onChangeSlotActions[i].Action(this);
                    }
                }
            }
        }
        CurrentSelectedSlot = slotID;
    }
    
    protected virtual void DeleteSaveSlot(int slotID)
    {
        // Empty slots cannot be deleted. The confirm flow only starts while input is enabled.
        if (disableInput || saveSlots[slotID].IsEmpty)
        {
            return;
        }

        if (onTryDeleteSlotActions != null)
        {
            for (int i = 0; i < onTryDeleteSlotActions.Length; i++)
            {
                onTryDeleteSlotActions[i].Action(this);
            }
        }

        // Popup
        var confirmWindow = ConfirmWindow.InstantiateConfirmWindow(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.confirmWindowsPrefab, null, ConfirmWindow.ConfirmWindowType.YesNoPopUp,
            () =>
            {
                ConfirmDeleteSaveSlot(slotID);
            }, CancelDeleteSaveSlot);
        
        // Only when the popup actually opens are navigation and input locked. Otherwise the slots
        // stay usable.
        if (confirmWindow)
        {
            confirmWindow.SetText(deleteTitleTerm, deleteDescTerm);
            confirmWindow.DisplayUI();
        
            // We need to disable save slots, as they are children of the current splashscreen canvas group (and will be disabled with it)
            for (int i = 0; i < saveSlots.Length; i++)
            {
                // Each button's current navigation is saved here and restored when the popup is
                // confirmed or cancelled.
                saveSlots[i].ChangeNavigationState(false);
            }

            disableInput = true;
        }
    }

    protected virtual void ConfirmDeleteSaveSlot(int slotID)
    {
        (SaveManager.GetAllSavedData() as MultiSlotSavedData).DeleteSlotData(slotID, true);
        FillSlotInfo();
        for (int i = 0; i < saveSlots.Length; i++)
        {
            saveSlots[i].ChangeNavigationState(true);
        }

        // disableInput is still true at this point. A timer above 0 makes Update clear it after
        // 0.1 s.
        disableInputTimer = 0.1f; // To reenable inputs in Update (the EvenSytem is the one deleting the pop up)
        
        if (onDeleteSlotActions != null)
        {
            for (int i = 0; i < onDeleteSlotActions.Length; i++)
            {
                onDeleteSlotActions[i].Action(this);
            }
        }
    }

    protected virtual void CancelDeleteSaveSlot()
    {
        for (int i = 0; i < saveSlots.Length; i++)
        {
            saveSlots[i].ChangeNavigationState(true);
        }

        disableInputTimer = 0.1f; // To reenable inputs in Update (the EvenSytem is the one deleting the pop up)
        
        if (onCancelDeleteSlotActions != null)
        {
            for (int i = 0; i < onCancelDeleteSlotActions.Length; i++)
            {
                onCancelDeleteSlotActions[i].Action(this);
            }
        }
    }

    protected virtual void BeginLoadTransition()
    {
        // DoLoading runs once the fade-out completes.
        FadeTransitionManager.singleton.DoFadeOut(0, DoLoading, UIParams.Instance.defaultFadeDurationTransition);

    }

    protected virtual void DoLoading()
    {
        if (LoadingScreen.singleton)
        {
            LoadingScreen.singleton.Show();
        }

        MultiSlotSavedData saves = SaveManager.GetAllSavedData() as MultiSlotSavedData;
        // The save system has to be pointed at the chosen slot before its data is reset or
        // applied.
        saves.CurrentSlot = selectedSlotId;
        
        // Load or create
        if (saveSlots[selectedSlotId].IsEmpty)
        {
            saves.ResetSlotData(selectedSlotId);
            saves.ApplySlotSaveData(selectedSlotId);
            // Clears the seed-initialized flag, so the new run can pick a fresh seed before
            // SetupProofOfConcept reads settings.seed.
            LevelGenerator.Instance.GetSettings.seedValueIsInitialized = false;
            SetupProofOfConcept();
        }else
        {
            saves.ApplySlotSaveData(selectedSlotId);
            
            BasicGameplaySlotData save = saves.GetCurrentSlotData<BasicGameplaySlotData>();
            
            DeathApPlayerData.SubLevelInfo info = (save.datas[0] as DeathApPlayerData.DeathApData).subLevelInfo;
            // The seed is restored before SetUpLevelToLoad, so any random chunk pick follows the
            // saved seed.
            DefaultNamespace.General.LevelManager.InitializeSeedValue(save.datas[0].currentSeed);
            SetUpLevelToLoad(save.datas[0].currentLevel, info);
            (SaveManager.singleton as DASaveManager).JustLoadLevel = true;
        }
        // Tells the level save manager to keep its data on the next load, which the load below
        // relies on.
        CurrentLevelSaveDataManager.singleton.DontClearOnNextLoad = true;

        // Variables reset before loading
        // Must be done before the wait !
        DAPauseManager.singleton.EnableMenuInputRule(false);
        PauseMenu pauseMenu = UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu;
        if (pauseMenu)
        {
            pauseMenu.DisableInput = true;
        }

        // The level load is delayed by loadDelay seconds, so the loading screen and the resets
        // above take effect first.
        MagicUtility.RunAfter(() =>
        {
            DALevelManager.Instance.LoadLevelGenerator(levelToLoad, true, levelSoundDataToLoad);
        }, loadDelay);

        // The rest room and the lobby are no world: as when they are entered in play, no loot is set up.
        if (!DALevelManager.singleton.IsInRestRoom() && !DALevelManager.singleton.IsInLobby())
            LootManager.singleton.OnNewWorldTransition();
    }
}
