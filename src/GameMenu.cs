/*
 * Drives the pause menu's main panel. Each time it is shown, it refreshes the first player's life,
 * mana and currencies, level progress, artifacts and difficulty, and decides whether the restart
 * button appears. The resume, options, restart and quit buttons all go through pauseMenu, whose
 * DisableInput flag blocks them while a confirm window or a scene change is under way. Restart and
 * quit first open a yes/no window; while it is up, the pressed button's navigation is saved in
 * backupNav and cleared, and both the confirm and cancel handlers restore it. Confirming stops the
 * run, fades out, resets player data, unloads every scene, then loads the lobby (restart) or the
 * splash scene (quit).
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using I2.Loc;
using TMPro;
using Rewired;
using FMODUnity;
using FMOD.Studio;
using MoreMountains.Feedbacks;
using Cinemachine;
using UnityEngine.UI;
using Magic.UI;
using Magic.Helpers;
using Magic.Physics;
using Magic.SceneManagement;
using System.Collections.Generic;

public class GameMenu : UIModule
{
    /// <summary>
    /// Selected a short moment after DisplayUI, so controller navigation starts from this button.
    /// </summary>
    public Button firstButton;
    [SceneManagement("Set this ref")]
    public SceneReference splashScene;

    public PauseMenu pauseMenu;
    /// <summary>
    /// Optional; hidden before leaving the scene only when assigned.
    /// </summary>
    public UIModule cinematicBarUI;

    public Button resumeButton;
    public Button restartButton;
    public Button optionsButton;
    public Button quitButton;

    public TextMeshProUGUI levelText;
    public ProgressBarUI levelProgressBar;
    public TextMeshProUGUI levelprogressBarText;
    public TextMeshProUGUI lifeText;
    public TextMeshProUGUI manaText;
    /// <summary>
    /// Each entry pairs a collectible id with the text that shows the first player's count of it.
    /// </summary>
    public List<CurrencyInfo> currencies;

    [System.Serializable]
    public class CurrencyInfo
    {
        [Collectible]
        public int currency;
        public TextMeshProUGUI counterText;
    }

    public Localize difficultyText;

    public BeforeElevatorPauseUI beforeElevator;

    public GameObject artifactInfoHolder;
    /// <summary>
    /// Read in step with the artifact open flags, so it needs at least as many entries as there are
    /// flags.
    /// </summary>
    public ArtifactInfo[] artifactsInfo;
    [System.Serializable]
    public class ArtifactInfo
    {
        public GameObject lockVisual;
        public GameObject unlockVisual;

        internal void SetUnlock(bool unlock)
        {
            lockVisual.SetActive(!unlock);
            unlockVisual.SetActive(unlock);
        }
    }

    public PlayerStatsDetailsUI statsDetailsPanel;

    /// <summary>
    /// Fired when the selection moves from one button to another, but not for the first selection
    /// after the menu opens.
    /// </summary>
    public GameAction[] onChangeSel;

    public GameAction[] onClickResumeButton;
    public GameAction[] onClickRestartButton;
    public GameAction[] onConfirmRestartButton;
    public GameAction[] onCancelRestartButton;
    public GameAction[] onClickOptionsButton;
    public GameAction[] onClickQuitButton;
    public GameAction[] onConfirmQuitButton;
    public GameAction[] onCancelQuitButton;

    [I2Term]
    public string restartTitleTerm = "UI/Pause/Restart";
    [I2Term]
    public string restartDescTerm = "UI/Pause/RestartConfirm";
    [I2Term]
    public string quitTitleTerm = "UI/Pause/Quit";
    [I2Term]
    public string quitDescTerm = "UI/Pause/QuitConfirm";

    /// <summary>
    /// Found by name in Start; the as-cast yields null if the module is missing or of another type,
    /// and OpenOptions then has nothing to open.
    /// </summary>
    private OptionsMenuUI optionModule;
    /// <summary>
    /// Holds the restart or quit button's navigation while its confirm window is open; one field
    /// suffices because the window disables all other menu input.
    /// </summary>
    private Navigation backupNav;
    /// <summary>
    /// -1 means no button has been selected since the menu was last displayed.
    /// </summary>
    private int currentButtonSelIndex = -1;

    public override void Start()
    {
        base.Start();

        optionModule = SingletonNoEdit<UIModuleManager>.singleton.GetModule("OptionsMenu") as OptionsMenuUI;
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        MagicUtility.RunAfter(() =>
        {
            //Need to unselect first because it causes a problem with hover sound
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
        }, 0.01f);

        // Reset so that the first hover after opening is only recorded and does not fire
        // onChangeSel.
        currentButtonSelIndex = -1;

        CheckRestartButtonState();
        beforeElevator.RefreshContractDisplay();
        UpdateLifeManaCurrencies();
        UpdateLevelUpgradeInfo();
        UpdateArtefactInfo();
        UpdateDifficultyInfo();
        statsDetailsPanel.UpdateValues();
    }

    public void Update()
    {
        // Reads only player 0's input and toggles the stats panel on each press of the Y menu
        // button.
        if (ReInput.players.Players[0].GetButtonDown(RewiredActions.UIYmenu))
        {
            if (!statsDetailsPanel.IsDisplay)
            {
                statsDetailsPanel.DisplayUI(false);
            }
            else
            {
                statsDetailsPanel.HideUI(false);
            }
        }
    }

    public void CheckRestartButtonState()
    {
        // In the editor the restart button is always shown. In builds it is hidden in the lobby
        // and when runCount is 1, and resume and options are then linked directly so navigation
        // skips the hidden button.
        if (!Application.isEditor)
        {
            if (DALevelManager.Instance.IsInLobby()
            || PersistentGameData.instance.allData.runCount == 1)
            {
                restartButton.gameObject.SetActive(false);

                var resumeNav = resumeButton.navigation;
                resumeNav.selectOnDown = optionsButton;
                resumeButton.navigation = resumeNav;

                var optionsNav = optionsButton.navigation;
                optionsNav.selectOnUp = resumeButton;
                optionsButton.navigation = optionsNav;
                return;
            }
        }

        // Visible case: both neighbours are re-linked through restart, undoing any earlier skip.
        restartButton.gameObject.SetActive(true);

        var nav = resumeButton.navigation;
        nav.selectOnDown = restartButton;
        resumeButton.navigation = nav;

        nav = optionsButton.navigation;
        nav.selectOnUp = restartButton;
        optionsButton.navigation = nav;
    }

    public void OnChangeButtonSel(int selIndex)
    {
        // The same index reported again, for example by hovering the same button twice, changes
        // nothing.
        if (selIndex == currentButtonSelIndex)
        {
            return;
        }

        // From -1 the index is only stored. For example, -1 to 2 is silent, while 2 to 0 runs
        // onChangeSel.
        if (currentButtonSelIndex != -1)
        {
            onChangeSel?.Execute(this, null);
        }

        currentButtonSelIndex = selIndex;
    }

    void UpdateLifeManaCurrencies()
    {
        // With no spawned player, all texts keep their previous values.
        if (!PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            return;
        }

        // The life text stays unchanged if the player has no health manager or is dead. Values
        // round up, so 12.2 of 50 shows "13/50".
        if (PlayerSpawner.GetFirstPlayer().healthManager != null && !PlayerSpawner.GetFirstPlayer().healthManager.IsDead)
        {
            lifeText.SetText(Mathf.CeilToInt(PlayerSpawner.GetFirstPlayer().healthManager.CurrentLife) + "/" + Mathf.CeilToInt(PlayerSpawner.GetFirstPlayer().healthManager.CurrentMaxLife));
        }

        ManaManager playerMana = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<ManaManager>(out playerMana))
        {
            // "F0" rounds to whole numbers, so 7.6 of 20 mana shows "8/20".
            manaText.SetText(playerMana.CurrentMana.ToString("F0") + "/" + playerMana.CurrentMaxMana.ToString("F0"));
        }

        for (int i = 0; i < currencies.Count; i++)
        {
            // Counts are always read for player index 0.
            int value = PlayerData.instance.GetCollectibleCount(0, currencies[i].currency);
            currencies[i].counterText.SetText(value.ToString());
        }
    }

    private void UpdateLevelUpgradeInfo()
    {
        levelText.text = string.Format(LocalizationManager.GetTermTranslation(SingletonMagic<PermanentUpgradesManager>.singleton.upgradeList.levelTerm), SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentLevel());

        int currentXp = SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentXp();
        int currentLevelUpXpNeeded = SingletonMagic<PermanentUpgradesManager>.singleton.GetCurrentLevelUpXpNeeded();

        // -1 from the upgrades manager is treated as no further level: both values become 99999,
        // so the bar is full and the text reads "99999/99999".
        if (currentLevelUpXpNeeded == -1)
        {
            currentLevelUpXpNeeded = 99999;
            currentXp = 99999;
        }

        // Pads the current XP with zeros to the width of the amount needed. For example, needing
        // 1500 gives "D4", so 75 XP shows "0075/1500".
        string formatString = "D" + currentLevelUpXpNeeded.ToString().Length;

        levelprogressBarText.SetText(currentXp.ToString(formatString) + "/" + currentLevelUpXpNeeded);

        levelProgressBar.InitProgressBar(currentLevelUpXpNeeded);
        // Float division gives the fill ratio; 75 of 1500 is 0.05.
        levelProgressBar.ApplyNewProgressRatio((float)currentXp / (float)currentLevelUpXpNeeded, true, true);
    }

    private void UpdateDifficultyInfo()
    {
        DifficultySystemData.Difficulty difficulty = SingletonNoEdit<DifficultySystemManager>.singleton.data.GetDifficulty(PersistentGameData.instance.allData.currentDifficultyIndex);
        // When easy mode is on, its title replaces the stored difficulty's title whatever the
        // index is.
        difficultyText.SetTerm(PersistentGameData.instance.allData.easyModeEnabled ? SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.title : difficulty.difficultyTitleTerm);
    }

    private void UpdateArtefactInfo()
    {
        // The artifact block stays hidden until the time boss has been beaten.
        if (!PersistentGameData.instance.allData.hasBeattenTimeBoss)
        {
            artifactInfoHolder.SetActive(false);
            return;
        }
        artifactInfoHolder.SetActive(true);

        // The loop length comes from the open flags, not from artifactsInfo.
        for (int i = 0; i < DeathApPlayerData.Instance.GetArtefactData(0).isOpen.Length; i++)
        {
            artifactsInfo[i].SetUnlock(DeathApPlayerData.Instance.GetArtefactData(0).isOpen[i]);
        }
    }

    //COMMON
    public void Resume()
    {
        // Ignored while a confirm window or a scene change holds menu input.
        if (pauseMenu.DisableInput)
        {
            return;
        }
        pauseMenu.DisablePauseMenu(false, true);

        onClickResumeButton?.Execute(this, null);
    }

    public void Restart()
    {
        if (pauseMenu.DisableInput)
        {
            return;
        }

        // Runs even if the confirm window fails to instantiate.
        onClickRestartButton?.Execute(this, null);

        var instance = ConfirmWindow.InstantiateConfirmWindow(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.confirmWindowsPrefab, null, ConfirmWindow.ConfirmWindowType.Yes_No, () => ConfirmRestart(), () => CancelRestart());

        // If no window was created, input and navigation are left as they were.
        if (instance)
        {
            instance.SetText(restartTitleTerm, restartDescTerm);
            instance.DisplayUI();

            pauseMenu.DisableInput = true;

            backupNav = restartButton.navigation;

            // Mode None stops the controller from moving selection off the button behind the
            // window.
            var newNavigation = new Navigation();
            newNavigation.mode = Navigation.Mode.None;

            restartButton.navigation = newNavigation;
        }
    }

    private void ConfirmRestart()
    {
        // Restored only if the button still exists, since this runs from the window callback.
        if (restartButton)
        {
            restartButton.navigation = backupNav;
        }

        // Stays true until EffectiveLoadLobby clears it after the lobby load is requested.
        DA_GameRunManager.singleton.IsRestartingOrQuiting = true;

        BeforeLeaveScene();

        DA_GameRunManager.singleton.StopRun();
        // The rest of the teardown waits for the fade-out callback.
        SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () => FadeCallbackRestart());
        onConfirmRestartButton?.Execute(this, null);
    }

    private void CancelRestart()
    {
        if (restartButton)
        {
            restartButton.navigation = backupNav;
        }

        // Canceling returns input to the menu, which stays open.
        pauseMenu.DisableInput = false;
        onCancelRestartButton?.Execute(this, null);
    }

    public void OpenOptions()
    {
        if (pauseMenu.DisableInput)
        {
            return;
        }

        // Opened in PAUSE mode with pauseMenu passed along.
        optionModule.Open(OptionsMenuUI.OpenFromMenu.PAUSE, pauseMenu);
        onClickOptionsButton?.Execute(this, null);
    }

    public void Quit()
    {
        if (pauseMenu.DisableInput)
        {
            return;
        }

        onClickQuitButton?.Execute(this, null);

        var instance = ConfirmWindow.InstantiateConfirmWindow(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.confirmWindowsPrefab, null, ConfirmWindow.ConfirmWindowType.Yes_No, () => ConfirmQuit(), () => CancelQuit());

        if (instance)
        {
            instance.SetText(quitTitleTerm, quitDescTerm);
            instance.DisplayUI();

            pauseMenu.DisableInput = true;

            backupNav = quitButton.navigation;

            var newNavigation = new Navigation();
            newNavigation.mode = Navigation.Mode.None;

            quitButton.navigation = newNavigation;
        }
    }

    private void ConfirmQuit()
    {
        if (quitButton)
        {
            quitButton.navigation = backupNav;
        }

        DA_GameRunManager.singleton.IsRestartingOrQuiting = true;

        BeforeLeaveScene();

        DA_GameRunManager.singleton.StopRun();

        // Only quitting clears guide and contractor insights; restarting leaves them.
        SingletonNoEdit<WorkerGuideInsightManager>.singleton.ClearCurrentInsights();
        SingletonNoEdit<ContractorInsightManager>.singleton.ClearCurrentInsights();

        SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () => FadeCallbackQuit());

        pauseMenu.ResetWorkerGuideUI();

        onConfirmQuitButton?.Execute(this, null);
    }

    private void CancelQuit()
    {
        if (quitButton)
        {
            quitButton.navigation = backupNav;
        }

        pauseMenu.DisableInput = false;
        onCancelQuitButton?.Execute(this, null);
    }

    /// <summary>
    /// Shared by both leave paths: it makes the first player invincible from this source, unpauses
    /// the game, and locks menu input until a fade callback re-enables it.
    /// </summary>
    void BeforeLeaveScene()
    {
        if (PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            PlayerSpawner.GetFirstPlayer().damageReceiver.AddInvincibleSource(this, true, false, 0.0f, 0.0f);
        }

        PauseManager.ResumeGame();
        pauseMenu.DisableInput = true;
        DAPauseManager.singleton.EnableMenuInputRule(false);

        if (cinematicBarUI)
        {
            cinematicBarUI.HideUI();
        }
    }

    void FadeCallbackRestart()
    {
        // Closes the pause menu and gives input back, undoing the lock from BeforeLeaveScene.
        pauseMenu.DisablePauseMenu(false, true);
        pauseMenu.DisableInput = false;

        if (LoadingScreen.singleton)
        {
            LoadingScreen.singleton.Show();
        }

        (PlayerData.instance as DeathApPlayerData).SetCurrentLevel("", 0);
        (PlayerData.instance as DeathApPlayerData).ResetAllPlayerData(false);

        // StopRun runs a second time here, after the player data has been reset.
        DA_GameRunManager.singleton.StopRun();
        DA_GameRunManager.singleton.ReinitToInactive();

        // The lobby is requested only from the UnloadAll callback, after every scene has been
        // unloaded.
        LoadScheduler.UnloadAll(() => EffectiveLoadLobby());

        EventManager.SendMessage(GameEvents.GameReset, false);
    }

    void EffectiveLoadLobby()
    {
        DALevelManager.Instance.LoadLobby();
        DA_GameRunManager.singleton.IsRestartingOrQuiting = false;
    }

    void FadeCallbackQuit()
    {
        pauseMenu.DisablePauseMenu(false, true);
        pauseMenu.DisableInput = false;

        if (LoadingScreen.singleton)
        {
            LoadingScreen.singleton.Show();
        }

        // Unlike restart, also sets CanExecuteActions to false and clears the level sound bank.
        DA_GameRunManager.singleton.ReinitToInactive();
        DA_GameRunManager.singleton.CanExecuteActions = false;

        (PlayerData.instance as DeathApPlayerData).SetCurrentLevel("", 0);
        (PlayerData.instance as DeathApPlayerData).ResetAllPlayerData(false);

        DALevelManager.Instance.SwitchLevelSoundBank(null, null);

        LoadScheduler.UnloadAll(() => UnloadCallback());
    }

    void UnloadCallback()
    {
        // The splash scene is loaded additively once unloading completes, and its callback
        // finishes the quit.
        LoadScheduler.LoadScene(splashScene.SceneGuid, SceneLoadedCallback, LoadSceneMode.Additive, null, null);
    }

    /// <summary>
    /// The loaded scene list goes unused; this clears the quitting flag, fades back in, hides the
    /// loading screen and sends GameReset.
    /// </summary>
    void SceneLoadedCallback(List<Scene> scene)
    {
        DA_GameRunManager.singleton.IsRestartingOrQuiting = false;
        SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeIn(0, null);

        if (LoadingScreen.singleton)
        {
            LoadingScreen.singleton.Hide();
        }

        EventManager.SendMessage(GameEvents.GameReset, false);
    }
}
