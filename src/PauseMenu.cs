/*
 * Runs the pause book as a ring of tabbed UI modules, driven each frame by Update from player 0's
 * input. Update decides whether to open or close the menu, switch tabs, or open the menu on its
 * own after a stretch with no input. EnablePauseMenu pauses the game and shows a tab.
 * DisablePauseMenu resumes play, either at once or one short delayed step later through
 * EffectiveDisablePauseMenu. The curse, forge and worker guide entry points lock input, then open
 * the menu straight onto their own tab, and the DisableInput, DisableTabs and CantQuit flags they
 * set decide what Update accepts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Magic;
using Magic.Helpers;
using Magic.UI;
using UnityEngine.Events;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;
using I2.Loc;
using Rewired;

public class PauseMenu : UIModule
{
    public DeathApprenticeCurrencyUI currencyUI;
    public GameObject tabsHandler;
    /// <summary>
    /// Tab order sets the cycling order, and ChangeTab wraps indices around both ends of this
    /// array.
    /// </summary>
    public TabInfo[] tabList;
    /// <summary>
    /// ChangeTab treats entries 0, 1 and 2 as the left, current and right labels, so this array
    /// needs at least three links.
    /// </summary>
    public TabLink[] tabLink;
    public GameObject[] tabInput;
    /// <summary>
    /// Tab that EnablePauseMenu shows when it is called with overrideTab of -1.
    /// </summary>
    public int firstTab = 0;
    public float specialMenuOpenDelay = 0.5f;
    public float specialMenuOpenDelayWithBook = 0.5f; // This delay is used to let the player watch the book animation start
    /// <summary>
    /// Seconds of unpaused play with no button pressed before Update opens the menu by itself.
    /// </summary>
    public float maxTimeNoInputDuringGameplayShowPauseMenu = 30;
    /// <summary>
    /// Ritual index passed to PlayRitual after the curse menu closes without cancelling.
    /// </summary>
    public int curseAnimRitualIndex = 6;
    public bool canCancelCurseRitual = true;
    /// <summary>
    /// Seconds between the curse menu closing and the ritual starting; zero or less plays it in the
    /// same call.
    /// </summary>
    public float curseRitualDelay = 0.4f;

    /// <summary>
    /// Each action is run in order by EnablePauseMenu when playEnterGameAction is true.
    /// </summary>
    public GameAction[] enterPauseGameActions;
    /// <summary>
    /// Each action is run in order by EffectiveDisablePauseMenu when playExitGameAction is true.
    /// </summary>
    public GameAction[] exitPauseGameActions;
    /// <summary>
    /// Executed on every ChangeTab call, including calls that re-show the same tab.
    /// </summary>
    public GameAction[] onSwitchTabGameActions;

    private int currentTab;
    private RectTransform myTransform;
    private bool isPaused = false;
    private bool isQuitting = false;
    /// <summary>
    /// Counts up the seconds without any button press while unpaused, and is reset to 0 by any
    /// press or whenever the menu is paused.
    /// </summary>
    private double lastTimeAnyInput = 0;

    public System.Action onEnable { get; set; }
    public System.Action onDisable { get; set; }
    /// <summary>
    /// When true, CanUpdate returns false, so Update ignores every input, including the idle timer.
    /// </summary>
    public bool DisableInput { get; set; }
    /// <summary>
    /// When true, the shoulder inputs and Select can't switch tabs, and ChangeTab hides the side
    /// labels and tab input prompts.
    /// </summary>
    public bool DisableTabs { get; set; }
    /// <summary>
    /// When true, the Pause, Select and UICancel inputs can't close an open menu.
    /// </summary>
    public bool CantQuit { get; set; }
    public bool IsPaused { get { return isPaused; } }

    private void Update()
    {
        if (!CanUpdate())
            return;

        // Pause toggles the menu, but only when the menu's own flag and the global PauseManager
        // agree, so a pause started elsewhere is left alone.
        if (ReInput.players.Players[0].GetButtonDown(RewiredActions.Pause)
            && !isQuitting && PlayerSpawner.GetFirstPlayer() != null)
        {
            if (!isPaused && !PauseManager.IsPaused)
            {
                EnablePauseMenu();
                return;
            }
            else if (isPaused && PauseManager.IsPaused && !CantQuit)
            {
                DisablePauseMenu(true);
                return;
            }
        }
        else if (ReInput.players.Players[0].GetButtonDown(RewiredActions.Select)
            && !isQuitting && PlayerSpawner.GetFirstPlayer() != null)
        {
            // While unpaused, Select opens the menu directly on the map tab, unless a worker guide
            // insight is showing or no tab holds a map module.
            if (!isPaused && !PauseManager.IsPaused && !SingletonNoEdit<WorkerGuideInsightManager>.singleton.IsInsightActive())
            {
                int tabIndex = GetMapTabIndex();
                if (tabIndex != -1)
                {
                    EnablePauseMenu(tabIndex);
                    return;
                }
            }
            else if (isPaused && PauseManager.IsPaused && !DisableTabs)
            {
                // While paused with tabs allowed, Select jumps to the map tab, or closes the menu
                // if the map tab is already showing or there is no map tab.
                int tabIndex = GetMapTabIndex();
                if (tabIndex != -1 && currentTab != tabIndex)
                    ChangeTab(tabIndex);
                else
                {
                    DisablePauseMenu(true);
                    return;
                }
            }
            else if (isPaused && PauseManager.IsPaused && !CantQuit && !SingletonNoEdit<WorkerGuideInsightManager>.singleton.IsInsightActive())
            {
                // This branch is reached only when tabs are disabled, because the branch above
                // takes every other paused case, so Select simply closes the menu here.
                DisablePauseMenu(true);
                return;
            }
        }

        // Checked even after a Pause or Select press that changed nothing, so UICancel still
        // closes the menu in that frame.
        if (!isQuitting && ReInput.players.Players[0].GetButtonDown(RewiredActions.UICancel)
            && isPaused && PauseManager.IsPaused && !CantQuit)
        {
            DisablePauseMenu(true);
            return;
        }

        // ChangeTab wraps these steps, so left from tab 0 goes to the last tab.
        if (isPaused && PlayerSpawner.GetFirstPlayer() != null && !DisableTabs)
        {
            if (PlayerSpawner.GetFirstPlayer().inputHandler.GetInputValue((int)PlayerControllerInput.PlayerGratitudeInputs.LeftShoulder))
            {
                ChangeTab(currentTab - 1);
            }
            else if (PlayerSpawner.GetFirstPlayer().inputHandler.GetInputValue((int)PlayerControllerInput.PlayerGratitudeInputs.RightShoulder))
            {
                ChangeTab(currentTab + 1);
            }
        }

        // With the limit at 30 and 60 frames per second, about 1800 frames without a press open
        // the menu, and the next frame takes the else branch because isPaused is then true.
        if (!isPaused && PlayerSpawner.GetFirstPlayer() != null && !isQuitting)
        {
            if (ReInput.players.Players[0].GetAnyButton())
                lastTimeAnyInput = 0;
            else
                lastTimeAnyInput += Time.deltaTime;

            if (lastTimeAnyInput > maxTimeNoInputDuringGameplayShowPauseMenu)
            {
                EnablePauseMenu();
            }
        }
        else
        {
            lastTimeAnyInput = 0;
        }
    }

    /// <summary>
    /// Blocks all menu input while it is disabled by a flag, during a cinematic or dialog, or while
    /// a user report is in any state other than None.
    /// </summary>
    public bool CanUpdate()
    {
        if (DisableInput)
            return false;

        if (CinematicManager.isInCinematic || SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
            return false;

        if (SingletonNoEdit<UserReportingScript>.singleton.State != UserReportingScript.ReportState.None)
            return false;

        return true;
    }

    /// <summary>
    /// Returns the index of the first tab whose module is a DAMapModule, or -1 when there is none.
    /// </summary>
    private int GetMapTabIndex()
    {
        for (int i = 0; i < tabList.Length; i++)
        {
            if (tabList[i].tabModule is DAMapModule)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// With 4 tabs, current tab 3 and ChangeTab(4), the index wraps to 0, so tab 3 is hidden, tab 0
    /// is shown, and the left and right labels read tabs 3 and 1.
    /// </summary>
    public void ChangeTab(int tabIndex)
    {
        tabIndex = GetCorrectTabIndex(tabIndex);

        // The old tab is hidden before currentTab is overwritten at the end, so this still reads
        // the previous index.
        if (currentTab != tabIndex)
            tabList[currentTab].tabModule.HideUI();

        tabList[tabIndex].tabModule.DisplayUI();
        tabLink[1].localize.Term = tabList[tabIndex].tabText;

        int tabLeftIndex = GetCorrectTabIndex(tabIndex - 1);
        tabLink[0].localize.Term = tabList[tabLeftIndex].tabText;

        int tabRightIndex = GetCorrectTabIndex(tabIndex + 1);
        tabLink[2].localize.Term = tabList[tabRightIndex].tabText;

        // Only the side links are hidden when tabs are disabled; the centre label stays visible.
        tabLink[0].holder.SetActive(!DisableTabs);
        tabLink[2].holder.SetActive(!DisableTabs);
        for (int i = 0; i < tabInput.Length; i++)
        {
            tabInput[i].SetActive(!DisableTabs);
        }

        if (onSwitchTabGameActions != null)
            onSwitchTabGameActions.Execute(this, null);

        currentTab = tabIndex;
    }

    private void HideCurrentTab()
    {
        tabList[currentTab].tabModule.HideUI();
    }

    /// <summary>
    /// Wraps by one step only: any negative index becomes the last tab and any index past the end
    /// becomes 0, so with 4 tabs, -1 and -5 both become 3.
    /// </summary>
    private int GetCorrectTabIndex(int tabIndex)
    {
        if (tabIndex < 0)
            tabIndex = tabList.Length - 1;
        if (tabIndex >= tabList.Length)
            tabIndex = 0;

        return tabIndex;
    }

    public void EnablePauseMenu(int overrideTab = -1, bool instant = true, bool playEnterGameAction = true)
    {
        // The menu input rule is enabled before pausing, and EffectiveDisablePauseMenu turns it
        // off again.
        DAPauseManager.singleton.EnableMenuInputRule(true);

        isPaused = true;
        PauseManager.PauseGame();

        DisplayUI(instant);
        // currentTab is set before ChangeTab, so ChangeTab sees the same index and does not hide
        // the previously shown tab; an out-of-range override is wrapped inside ChangeTab.
        currentTab = overrideTab == -1 ? firstTab : overrideTab;
        ChangeTab(currentTab);

        //Force all items to visually align properly at PauseMenu enable
        tabsHandler.SetActive(false);
        tabsHandler.SetActive(true);

        // Clears the UI selection left over from before the menu opened.
        EventSystem.current.SetSelectedGameObject(null);

        if (playEnterGameAction)
        {
            for (int i = 0; i < enterPauseGameActions.Length; i++)
            {
                enterPauseGameActions[i].Action(this);
            }
        }

        onEnable?.Invoke();

        // Fills the debug text entries each time the menu opens.
        ShowDebugUI(true);
    }

    /// <summary>
    /// isPaused drops at once, so Update stops treating the menu as open even while the real close
    /// is still delayed.
    /// </summary>
    public void DisablePauseMenu(bool unloadAssets = false, bool playExitGameAction = true)
    {
        isPaused = false;
        DisableTabs = false;

        if (!unloadAssets)
        {
            EffectiveDisablePauseMenu(playExitGameAction);
        }
        else
        {
            // Locks input until EffectiveDisablePauseMenu runs 0.01 seconds later and clears this
            // flag.
            DisableInput = true;
            MagicUtility.RunAfter(() => EffectiveDisablePauseMenu(playExitGameAction), 0.01f, true);
        }

        // The debug entries and curse icon references are released straight away on both paths,
        // before the delayed close.
        ShowDebugUI(false);
        CursesList.UnloadCurseIconRefs();
    }

    private void EffectiveDisablePauseMenu(bool playExitGameAction = true)
    {
        // Clears the lock set by the delayed path in DisablePauseMenu.
        DisableInput = false;

        DAPauseManager.singleton.EnableMenuInputRule(false);

        PauseManager.ResumeGame();
        tabList[currentTab].tabModule.HideUI();
        HideUI();
        // Refreshes the currency display when the menu hides.
        currencyUI.ForceInstantUpdate();

        if (playExitGameAction)
        {
            for (int i = 0; i < exitPauseGameActions.Length; i++)
            {
                exitPauseGameActions[i].Action(this);
            }
        }

        onDisable?.Invoke();
    }

    /// <summary>
    /// A cancelled curse menu skips the ritual; otherwise the ritual plays after curseRitualDelay.
    /// </summary>
    private void OnQuitCurseMenu(bool cancel, bool selectDanger, CursesList.CurseRerollInfo rerollInfo)
    {
        if (cancel)
            return;

        if(curseRitualDelay > 0)
            MagicUtility.RunAfter(PlayCurseRitual, curseRitualDelay, false);
        else
            PlayCurseRitual();
    }

    /// <summary>
    /// Does nothing when there is no first player or its animation is not a
    /// PlayerControllerAnimation.
    /// </summary>
    private void PlayCurseRitual()
    {
        (PlayerSpawner.GetFirstPlayer()?.anim as PlayerControllerAnimation)?.PlayRitual(curseAnimRitualIndex, canCancelCurseRitual, false);
    }

    /// <summary>
    /// Ignored while paused. It locks input, tabs and quitting, plays the book transition, then
    /// after GetSpecialMenuOpenDelay opens the first CursesTreeUI tab without instant display and
    /// without the enter actions.
    /// </summary>
    public void OpenCurseMenu(int randomID, System.Action<bool, bool, CursesList.CurseRerollInfo> closeMenuCallback, bool canQuitMenu = false, CursesList.CurseRerollInfo rerollInfo = null)
    {
        if (isPaused)
            return;

        DisableInput = true;
        DisableTabs = true;
        CantQuit = true;

        PlayBookTransitionAnim();

        MagicUtility.RunAfter(() =>
        {
            for (int i = 0; i < tabList.Length; i++)
            {
                CursesTreeUI cursesTreeModule = tabList[i].tabModule as CursesTreeUI;
                if (cursesTreeModule != null)
                {
                    DisableInput = false;
                    // Delegate += appends, so the caller's callback runs first, then
                    // OnQuitCurseMenu, then ResetBookAnim.
                    closeMenuCallback += OnQuitCurseMenu;
                    closeMenuCallback += ResetBookAnim;
                    // The curse manager is seeded from randomID before the module enters unlock
                    // mode.
                    SingletonMagic<CursesManager>.singleton.SetRandomSeed(randomID);
                    cursesTreeModule.SetUnlockCurseMode(closeMenuCallback, rerollInfo);
                    cursesTreeModule.CanQuit = canQuitMenu;
                    EnablePauseMenu(i, false, false);

                    return;
                }

            }
        }, GetSpecialMenuOpenDelay(), false);
    }

    /// <summary>
    /// Works like OpenCurseMenu but does not set CantQuit, and the menu opens with its enter
    /// actions played.
    /// </summary>
    public void OpenForgeMenu(ForgeUI.PanelType menuType, System.Action<bool> onForgeCloseAction, bool otherMenuAvailable = true)
    {
        if (isPaused)
            return;

        DisableTabs = true;
        DisableInput = true;

        PlayBookTransitionAnim();

        MagicUtility.RunAfter(() =>
        {
            for (int i = 0; i < tabList.Length; i++)
            {
                ForgeUI forgeModule = tabList[i].tabModule as ForgeUI;
                if (forgeModule != null)
                {
                    DisableInput = false;
                    // ResetBookAnim is placed first, so the book returns to Idle before the
                    // caller's close action runs.
                    System.Action<bool> forgeCallback = ResetBookAnim;
                    forgeCallback += onForgeCloseAction;
                    forgeModule.SetUpgradeMode(menuType, otherMenuAvailable, forgeCallback);
                    EnablePauseMenu(i, false);

                    return;
                }

            }
        }, GetSpecialMenuOpenDelay(), false);
    }

    /// <summary>
    /// Opens the first WorkerGuideUI tab at once with the given entry preselected, with no delay
    /// and no book animation.
    /// </summary>
    public void OpenWorkerGuideMenu(WorkerGuideEntriesData.WorkerGuideEntry entryToSelect)
    {
        for (int i = 0; i < tabList.Length; i++)
        {
            WorkerGuideUI workerGuideModule = tabList[i].tabModule as WorkerGuideUI;
            if (workerGuideModule != null)
            {
                workerGuideModule.OverrideSelectedEntryAtOpen(entryToSelect);
                EnablePauseMenu(i);

                //The menu is instantly closed by the first input, we're making so it's not possible.
                DisableInput = true;
                // Input is unlocked after one unscaled frame's duration.
                MagicUtility.RunAfter(() => DisableInput = false, Time.unscaledDeltaTime, true);
                return;
            }
        }
    }

    /// <summary>
    /// Resets the temporary info of the first WorkerGuideUI tab only.
    /// </summary>
    public void ResetWorkerGuideUI()
    {
        for (int i = 0; i < tabList.Length; i++)
        {
            WorkerGuideUI workerGuideModule = tabList[i].tabModule as WorkerGuideUI;
            if (workerGuideModule != null)
            {
                workerGuideModule.ResetTempUIInfo();
                return;
            }
        }
    }

    /// <summary>
    /// Hides the menu and its current tab without resuming the game, since isPaused and
    /// PauseManager are left paused; CLoseSubMenu undoes this.
    /// </summary>
    public void OpenSubMenu()
    {
        DisableTabs = true;
        DisableInput = true;

        HideUI();
        HideCurrentTab();
    }

    /// <summary>
    /// ChangeTab re-shows currentTab and also rebuilds the labels and runs the switch actions.
    /// </summary>
    public void CLoseSubMenu()
    {
        DisableTabs = false;
        DisableInput = false;

        DisplayUI();
        ChangeTab(currentTab);
    }

    /// <summary>
    /// Uses the longer delay when the first player's BookHolder has a book attached.
    /// </summary>
    private float GetSpecialMenuOpenDelay()
    {
        BookHolder bookHolder = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out bookHolder) && bookHolder.AttachedBook)
        {
            return specialMenuOpenDelayWithBook;
        }
        return specialMenuOpenDelay;
    }

    /// <summary>
    /// Adapts the three-argument curse close callback to the one-argument overload, forwarding its
    /// second argument.
    /// </summary>
    private void ResetBookAnim(bool danger, bool cancel, CursesList.CurseRerollInfo rerollInfo)
    {
        ResetBookAnim(cancel);
    }

    /// <summary>
    /// Whatever the value of cancel, the attached book, if any, returns to its Idle animation.
    /// </summary>
    private void ResetBookAnim(bool cancel)
    {
        BookHolder bookHolder = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out bookHolder) && bookHolder.AttachedBook)
        {
            bookHolder.AttachedBook.anim.PlayAnim("Idle", 0);
        }
    }

    private void PlayBookTransitionAnim()
    {
        BookHolder bookHolder = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out bookHolder) && bookHolder.AttachedBook)
        {
            bookHolder.AttachedBook.anim.PlayAnim("UITransition", 0);
        }
    }

    #region ---- Buttons

    public void Resume()
    {
        // Closes the menu through the delayed path.
        DisablePauseMenu(true);
    }

    public void MakeReport()
    {
        // The report is started one fixed frame after the menu starts closing, and its callback
        // turns the menu input rule off.
        Resume();

        MagicUtility.RunAfterOneFixedFrame(() =>
        {
            SingletonNoEdit<UserReportingScript>.singleton.CreateUserReport(() => DAPauseManager.singleton.EnableMenuInputRule(false));
        });
    }

    #endregion

    //
    // DEBUG UI
    //

    protected DebugUIDataStruc debugUIDataBEContracts = new DebugUIDataStruc();
    /// <summary>
    /// These entries are kept and reused across openings, and their values are rebuilt each time
    /// ShowDebugUI(true) runs.
    /// </summary>
    protected DebugUIDataStruc debugUIDataDifficulty = new DebugUIDataStruc();
    protected DebugUIDataStruc debugUIDataScenario = new DebugUIDataStruc();

    /// <summary>
    /// Does nothing if the DebugUI module isn't found; hiding sets the three keys to null, while
    /// showing rebuilds the strings first.
    /// </summary>
    private void ShowDebugUI(bool show)
    {
        DebugUIAll debugUI = (DebugUIAll)SingletonNoEdit<UIModuleManager>.singleton.GetModule("DebugUI");
        if (debugUI != null)
        {
            if (show)
            {
                debugUIDataBEContracts.value = "";

                //Current BE Contracts
                if (SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentContracts.Count > 0)
                {
                    // Contract names are joined by newlines, so two contracts give "A\nB"; with no
                    // contracts the value is "None".
                    for (int i = 0; i < SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentContracts.Count; i++)
                    {
                        debugUIDataBEContracts.value += SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentContracts[i].Data.name; //Not using the displayName because it need a setup in instaances (trinkets), so the name is more practical.
                        if (i < SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentContracts.Count - 1)
                            debugUIDataBEContracts.value += "\n";
                    }
                }
                else
                {
                    debugUIDataBEContracts.value = "None";
                }

                string currentDifficultyName = PersistentGameData.instance.allData.easyModeEnabled
                    ? LocalizationManager.GetTermTranslation(SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.title)
                    : LocalizationManager.GetTermTranslation(SingletonNoEdit<DifficultySystemManager>.singleton.data.GetDifficulty(PersistentGameData.instance.allData.currentDifficultyIndex).difficultyTitleTerm);

                int deathRemaining = SingletonNoEdit<DifficultySystemManager>.singleton.easyModeSave.currentDeathCounter;

                // Easy mode shows the death counter in place of a difficulty index, giving for
                // example "Index Easy (Deaths: 3) (Title)".
                string currentDifficultyIndex = PersistentGameData.instance.allData.easyModeEnabled
                    ? string.Format("Easy (Deaths: {0})", deathRemaining)
                    : PersistentGameData.instance.allData.currentDifficultyIndex.ToString();

                debugUIDataDifficulty.value = "Index " + currentDifficultyIndex + " (" + currentDifficultyName + ")";

                // Without a current scenario, the scenario text is only "No scenario.".
                if (SingletonNoEdit<RunModelerManager>.singleton.currentRunScenario != null)
                {
                    debugUIDataScenario.value = SingletonNoEdit<RunModelerManager>.singleton.currentRunScenario.Data.name + "\n";

                    Flag forceNextWeaponFlag = SingletonNoEdit<RunModelerManager>.singleton.GetForcedWeaponFromScenario(false);
                    debugUIDataScenario.value += "Next weapon: " + (forceNextWeaponFlag != null ? forceNextWeaponFlag.name : "None") + "\n";

                    List<CursesList.CurseDescriptor> toSelectList = new List<CursesList.CurseDescriptor>();
                    HashSet<int> tempDepthsList = new HashSet<int>();

                    debugUIDataScenario.value += "Next curses:";
                    for (int i = 0; i < SingletonMagic<CursesManager>.singleton.CurseTreeNodes.Count; i++)
                    {
                        List<CursesManager.CurseTreeNode> curseTreeNodes = SingletonMagic<CursesManager>.singleton.CurseTreeNodes[i];

                        tempDepthsList.Clear();
                        for (int j = 0; j < curseTreeNodes.Count; j++)
                        {
                            if (curseTreeNodes[j].IsUnlockable())
                            {
                                // Danger nodes are looked up at their own depth and the other node
                                // types at depth plus one; the HashSet keeps each depth to a
                                // single lookup.
                                int depth = curseTreeNodes[j].curseType == CursesManager.CurseTreeNode.CurseType.Danger ? curseTreeNodes[j].depth : curseTreeNodes[j].depth + 1;

                                tempDepthsList.Add(depth);
                            }
                        }

                        // Cleared for each branch, so every line lists only that branch's forced
                        // curses.
                        toSelectList.Clear();
                        foreach (int tempDepth in tempDepthsList)
                        {
                            SingletonNoEdit<RunModelerManager>.singleton.FillForcedCursesFromScenario(i, tempDepth, false, false, false, ref toSelectList);
                        }

                        // Branch 0 is labelled R, branch 1 is B, and every later branch is G.
                        string branch;
                        switch (i)
                        {
                            case 0:
                                branch = "R";
                                break;
                            case 1:
                                branch = "B";
                                break;
                            default:
                                branch = "G";
                                break;
                        }

                        // Each branch line reads "R: None", or its curses as "X Lv. 2 | Y Lv. 1".
                        debugUIDataScenario.value += "\n" + branch + ": " + (toSelectList.Count == 0 ? "None" : "");

                        for (int j = 0; j < toSelectList.Count; j++)
                        {
                            debugUIDataScenario.value += string.Format("{0} Lv. {1}", toSelectList[j].GetTextName(), toSelectList[j].level);
                            if (j < toSelectList.Count - 1)
                                debugUIDataScenario.value += " | ";
                        }
                    }
                }
                else
                {
                    debugUIDataScenario.value = "No scenario.";
                }
            }

            // Hiding stores null under each key, and showing stores the rebuilt entries.
            debugUI.DebugScriptToUiText["BE Contracts"] = show ? debugUIDataBEContracts : null;
            debugUI.DebugScriptToUiText["Current Difficulty"] = show ? debugUIDataDifficulty : null;
            debugUI.DebugScriptToUiText["Current Scenario"] = show ? debugUIDataScenario : null;
        }
    }
    //
    // DEBUG UI END
    //

    [System.Serializable]
    public class TabInfo
    {
        /// <summary>
        /// Localization term that ChangeTab shows on a link label.
        /// </summary>
        [I2Term]
        public string tabText;
        /// <summary>
        /// Module that ChangeTab shows or hides for this tab.
        /// </summary>
        public UIModule tabModule;
    }

    [System.Serializable]
    public class TabLink
    {
        /// <summary>
        /// For the side links, this object is toggled off while tabs are disabled.
        /// </summary>
        public GameObject holder;
        /// <summary>
        /// ChangeTab sets this component's term to the tab's text.
        /// </summary>
        public Localize localize;
        public TextMeshProUGUI text;
        public GameObject underline;
    }
}
