/*
 * Runs the tabbed options menu, opened from the splash screen or the pause menu, with one panel
 * per tab. Tab switching goes through ChangeTab, which asks the current panel whether it can be
 * left. If not, a yes/no window decides whether its options are applied before EffectiveChangeTab
 * hides it and shows the next one. IsInputDisabled gates all controller input and is also set by
 * the key binding screen while its dialog is open. Close saves every panel's options and returns
 * control to the caller recorded by Open.
 */
using Magic.Helpers;
using Magic.UI;
using Rewired;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class OptionsMenuUI : UIModule
{
    [System.Serializable]
    public class SubMenuInfo
    {
        public OptionsSubMenuItem subMenuItem;
        public OptionsSubMenuPanel panel;
    }

    private const int TabLeftActionId = RewiredActions.UIPrevious;
    private const int TabRightActionId = RewiredActions.UINext;
    private const int BackActionId = RewiredActions.UICancel;
    private const int ValidateActionId = RewiredActions.UIYmenu;

    public PauseMenu pause;

    public SubMenuInfo[] subMenuInfo;
    public GameAction[] onChangeTab;

    /// <summary>
    /// Starts true, so Update ignores input until DisplayUI runs.
    /// </summary>
    public bool IsInputDisabled { get; set; } = true;

    [I2Term]
    public string confirmTitleTerm;
    [I2Term]
    public string confirmDescTerm;

    private int currentTab = 0;
    private PauseMenu pauseMenu;
    private SplashScreen splashScreen;

    private OpenFromMenu openFrom;

    public enum OpenFromMenu
    {
        SPLASH, PAUSE
    }

    public SubMenuInfo CurrentSubMenuInfo
    {
        get
        {
            return subMenuInfo[currentTab];
        }
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // Tab 0 is both the current and the target tab here, so EffectiveChangeTab just hides and
        // reshows panel 0 without applying options.
        currentTab = 0;

        base.EnableCanvasGroup(true);

        for (int i = 0; i < subMenuInfo.Length; i++)
        {
            subMenuInfo[i].subMenuItem.Unselect();
            subMenuInfo[i].panel.HideUI(true);
            subMenuInfo[i].panel.MainUI = this;
        }

        EffectiveChangeTab(currentTab, false);

        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.interactable = true;

        // Blocks the pause menu's own tabs while the options are open; HideUI releases them.
        pause.DisableTabs = true;

        IsInputDisabled = false;
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

        for (int i = 0; i < subMenuInfo.Length; i++)
        {
            subMenuInfo[i].subMenuItem.Unselect();
            subMenuInfo[i].panel.HideUI(true);
        }

        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.interactable = false;

        pause.DisableTabs = false;

        IsInputDisabled = true;
    }

    public override void Start()
    {
        base.Start();
        StartCoroutine(ApplySavedOptions());
    }

    private System.Collections.IEnumerator ApplySavedOptions()
    {
        // Waits one frame at a time until SaveManager exists and either its system first load or
        // its normal first load is done.
        while (SingletonNoEdit<SaveManager>.singleton == null || (!SingletonNoEdit<SaveManager>.singleton.systemFirstLoadDone && !SingletonNoEdit<SaveManager>.singleton.firstLoadDone))
            yield return null;

        GameOption.LoadAllOptions();
    }

    void Update()
    {
        if (IsInputDisabled)
            return;

        // Left wins over right if both are pressed in the same frame, and back wins over validate.
        if (ReInput.players.GetPlayer(0).GetButtonDown(TabLeftActionId))
        {
            ChangeTab(currentTab - 1);
        }
        else if (ReInput.players.GetPlayer(0).GetButtonDown(TabRightActionId))
        {
            ChangeTab(currentTab + 1);
        }

        if (ReInput.players.GetPlayer(0).GetButtonDown(BackActionId))
        {
            Close();
        }
        else if (ReInput.players.GetPlayer(0).GetButtonDown(ValidateActionId))
        {
            CurrentSubMenuInfo.panel.TryApplyOptions();
        }
    }

    private bool CanChangeTab()
    {
        return CurrentSubMenuInfo.panel.CanExitSubMenu();
    }

    private void OpenApplyChangeConfirmation(int tabIndex)
    {
        ConfirmWindow confirm = ConfirmWindow.InstantiateConfirmWindow(SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.confirmWindowsPrefab, null,
                                                                        ConfirmWindow.ConfirmWindowType.YESNO,
                                                                        () => { ConfirmApply(tabIndex); },
                                                                        () => { CancelApply(tabIndex); });

        // If no window is created, input stays enabled and the tab does not change.
        if (confirm)
        {
            confirm.SetText(confirmTitleTerm, confirmDescTerm);
            confirm.DisplayUI();
            // Input and interaction stay off until ConfirmApply or CancelApply runs.
            IsInputDisabled = true;
            CanvasGroup.interactable = false;
            EventSystem.current.SetSelectedGameObject(confirm.confirmButton);
        }
    }

    private void ConfirmApply(int tabIndex)
    {
        EffectiveChangeTab(tabIndex, true);
        IsInputDisabled = false;
        CanvasGroup.interactable = true;
    }

    private void CancelApply(int tabIndex)
    {
        EffectiveChangeTab(tabIndex, false);
        IsInputDisabled = false;
        CanvasGroup.interactable = true;
    }

    private void EffectiveChangeTab(int tabIndex, bool applyOptions = true)
    {
        if (tabIndex < 0 || tabIndex >= subMenuInfo.Length)
            return;

        onChangeTab?.Execute(this);

        // Options are applied on the panel being left, before it is hidden.
        if (applyOptions)
            subMenuInfo[currentTab].panel.ApplyOptions();

        subMenuInfo[currentTab].panel.HideUI(true);
        subMenuInfo[currentTab].subMenuItem.Unselect();

        subMenuInfo[tabIndex].panel.DisplayUI(true);
        subMenuInfo[tabIndex].subMenuItem.Select();

        currentTab = tabIndex;
    }

    private void ChangeTab(int tabIndex)
    {
        // Out-of-range indexes are ignored, so tabs stop at the ends rather than wrapping.
        if (tabIndex < 0 || tabIndex >= subMenuInfo.Length)
            return;

        // A panel that refuses to be left triggers the confirmation. Yes applies its options and
        // switches; No switches without applying.
        if (CanChangeTab())
        {
            EffectiveChangeTab(tabIndex);
        }
        else
        {
            OpenApplyChangeConfirmation(tabIndex);
        }
    }

    public void ChangeTabTo(OptionsSubMenuItem subItem)
    {
        for (int i = 0; i < subMenuInfo.Length; i++)
        {
            if (subMenuInfo[i].subMenuItem == subItem)
            {
                ChangeTab(i);
            }
        }
    }

    internal void Open(OpenFromMenu openFromCaller, MonoBehaviour caller)
    {
        openFrom = openFromCaller;
        // From the splash screen, the menu shows with its transition. From the pause menu, it
        // shows instantly and saving is turned off until Close.
        switch (openFrom)
        {
            case OpenFromMenu.SPLASH:
                splashScreen = caller as SplashScreen;
                DisplayUI(false);
                break;

            case OpenFromMenu.PAUSE:
                pauseMenu = caller as PauseMenu;
                pauseMenu.OpenSubMenu();
                DisplayUI();
                SaveManager.singleton.saveEnabled = false;
                break;
        }
    }

    private void Close()
    {
        // Every panel saves its options before the normal save is written.
        foreach (var s in subMenuInfo)
            s.panel.SaveOptions();

        switch (openFrom)
        {
            case OpenFromMenu.SPLASH:
                SaveManager.SaveNormalSave(null, true);
                HideUI(false);
                splashScreen.BackFromSubMenu(1);
                break;

            case OpenFromMenu.PAUSE:
                SaveManager.SaveNormalSave(null, true);
                HideUI(false);
                pauseMenu.CLoseSubMenu();
                // Saving is turned back on only on the pause path, matching Open.
                SaveManager.singleton.saveEnabled = true;
                break;
        }
    }
}
