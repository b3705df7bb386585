/*
 * Drives an interactive difficulty picker: while interactive mode is on, Update reads player 0's
 * cancel button and horizontal axis through Rewired, steps the selection across unlocked
 * difficulty indices or into a separate easy mode left of index 0, and redraws the title,
 * description and effect texts. The selection lives in currentSelectedIndex and easyModeDisplay,
 * seeded from persistent data in DisplayUI and committed through
 * DifficultySystemManager.ChooseDifficulty only when cancel is pressed. Each step fires the
 * configured game actions and notifies the attached DifficultyNPC. SwitchToInteractiveMode gates
 * all input handling and must be turned on for Update to do anything.
 */
using I2.Loc;

using Magic;

using Rewired;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyModuleUI : Magic.UI.UIModule
{
    /// <summary>
    /// Wraps one action array so the inspector can hold a list of them; onSelectSpecificDiffAction
    /// is indexed by difficulty index.
    /// </summary>
    [Serializable]
    public class DifficultyLevelAction
    {
        public GameAction[] onSelectAction;
    }

    public GameObject rightArrowObj;
    public GameObject leftArrowObj;
    public Animator rightArrowAnimator;
    public Animator leftArrowAnimator;

    public LockCameraActivable influenceTarget;

    public Localize difficultyTitle;
    public Localize difficultyDesc;

    /// <summary>
    /// Minimum absolute horizontal axis value, 0.4 by default, that counts as a left or right
    /// press.
    /// </summary>
    public float inputValueThreshold = 0.4f;

    /// <summary>
    /// Cooldown in seconds after each move; while it is above zero input does not move again, so a
    /// held stick steps once every 0.5 seconds by default.
    /// </summary>
    public float timeWithNoInput = 0.5f;

    /// <summary>
    /// Animator bool set on the arrow that matches the push direction.
    /// </summary>
    private string selectedAnimParam = "Selected";

    /// <summary>
    /// The arrow refresh coroutine waits until the arrow animator reaches one of these two states.
    /// </summary>
    private string idleStateName = "DifficultyArrowIdle";
    private string selectedStateName = "DifficultyArrowSelected";

    public List<TMPro.TextMeshProUGUI> difficultyEffects = new List<TMPro.TextMeshProUGUI>();

    public List<UnityEngine.UI.LayoutGroup> layoutGroups = new List<UnityEngine.UI.LayoutGroup>();

    public DifficultyNPC DifficultyNPC { get; set; }

    /// <summary>
    /// Index into DifficultySystemData.difficulties; it is left as is while easy mode is shown and
    /// reset to 0 when leaving easy mode.
    /// </summary>
    public int currentSelectedIndex = 0;
    /// <summary>
    /// True when the easy mode entry, which sits left of index 0, is shown instead of a difficulty.
    /// </summary>
    private bool easyModeDisplay = false;

    private float noInputTiming = 0;

    private bool IsInInteractiveMode { get; set; }

    public GameAction[] onCancelNoChangeAction;
    public GameAction[] onCancelChangeDiffAction;
    public GameAction[] onChangeDiffAction;
    public GameAction[] onEasyModeChoosed;
    public DifficultyLevelAction[] onSelectSpecificDiffAction;

    /// <summary>
    /// Reusable buffer handed to GetDescription, which clears it before filling in format values.
    /// </summary>
    List<string> bufferArray = new List<string>();

    #region Methods

    /// <summary>
    /// Entering also enables the menu input rule and activates the camera target; leaving only
    /// deactivates the target, and the input rule is turned off by Update's cancel branch.
    /// </summary>
    public void SwitchToInteractiveMode(bool interactive)
    {
        IsInInteractiveMode = interactive;

        if (interactive)
        {
            DAPauseManager.singleton.EnableMenuInputRule(true);

            if (influenceTarget)
                influenceTarget.Activate();
        }
        else
        {
            if (influenceTarget)
                influenceTarget.Deactivate();
        }

        RefreshArrows();   
        // Blocks pause menu input while the picker owns the controls;
        // DifficultyNPC.QuitInteractiveMode clears it again.
        MyPauseMenu.DisableInput = interactive;
    }

    PauseMenu pauseMenu;
    /// <summary>
    /// Lazily looks up the module registered as "PauseMenu" and caches it; DisplayUI refreshes the
    /// cache each time this module opens.
    /// </summary>
    public PauseMenu MyPauseMenu
    {
        get
        {
            if (pauseMenu == null)
            {
                pauseMenu = Magic.UI.UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu;
            }
            return pauseMenu;
        }
    }

    /// <summary>
    /// Hides every effect text first so slots left over from a longer previous list do not stay
    /// visible, then shows the current entry and forces the layouts to resize to the new text.
    /// </summary>
    public void RefreshUI()
    {
        DisableEffectsTexts();

        //Difficulty data
        if (easyModeDisplay)
        {
            DisplayEasyMode();
        }
        else
        {
            DisplayDifficulty();
        }
        RebuildLayouts();
    }

    private void DisplayEasyMode()
    {
        EasyModeDifficultyData modeData = DifficultySystemManager.singleton.data.easyModeData;
        difficultyTitle.Term = modeData.title;
        difficultyDesc.Term = modeData.desc;
        // Bounded by both counts: with 3 effects and 2 text slots, only the first 2 are shown.
        for (int i = 0; i < modeData.easyModeEffects.Count && i < difficultyEffects.Count; ++i)
        {
            difficultyEffects[i].gameObject.SetActive(true);
            difficultyEffects[i].text = modeData.easyModeEffects[i].GetDescription(ref bufferArray);
        }
    }

    private void DisplayDifficulty()
    {
        DifficultySystemData.Difficulty diff = DifficultySystemManager.singleton.data.GetDifficulty(currentSelectedIndex);
        bool specificDescFound = false;
        difficultyTitle.Term = diff.difficultyTitleTerm;
        difficultyDesc.Term = diff.difficultyDescTerm;
        // A specific description replaces the whole effect list with one translated term in the
        // first text slot.
        if (diff.hasSpecificDesc)
        {
            difficultyEffects[0].gameObject.SetActive(true);
            difficultyEffects[0].text = LocalizationManager.GetTermTranslation(diff.specificDescTerm);
            specificDescFound = true;
        }
        if (!specificDescFound)
        {
            for (int i = 0; i < diff.effects.Count && i < difficultyEffects.Count; ++i)
            {
                difficultyEffects[i].gameObject.SetActive(true);
                bufferArray.Clear();
                difficultyEffects[i].text = diff.effects[i].GetDescription(ref bufferArray);
            }
        }
    }

    /// <summary>
    /// Right shows when a higher unlocked difficulty exists or easy mode is shown, since right
    /// leaves easy mode to index 0; left shows when a lower unlocked difficulty exists or easy mode
    /// is not shown, since left from index 0 enters easy mode. Both hide outside interactive mode,
    /// and the flags let a caller refresh one side only.
    /// </summary>
    void RefreshArrows(bool refreshRight = true, bool refreshLeft = true)
    {
        if (refreshRight)
        {
            rightArrowObj.gameObject.SetActive(IsInInteractiveMode && (DifficultySystemManager.singleton.HasUnlockHigherDiff(currentSelectedIndex) || easyModeDisplay));
        }
        if (refreshLeft)
        {
            leftArrowObj.gameObject.SetActive(IsInInteractiveMode && (DifficultySystemManager.singleton.HasUnlockLowerDiff(currentSelectedIndex) || easyModeDisplay == false));
        }
    }

    #endregion

    #region UI

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // Resets the selection to the saved choice each time the module opens, discarding any
        // uncommitted browsing.
        currentSelectedIndex = PersistentGameData.instance.allData.currentDifficultyIndex;
        easyModeDisplay = PersistentGameData.instance.allData.easyModeEnabled;

        RefreshUI();
        RefreshArrows();

        pauseMenu = Magic.UI.UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu;
    }

    public void Update()
    {
        if (!IsInInteractiveMode) return;

        if (IsCancelInputPressed())
        {
            // Compared against the stored values before ChooseDifficulty is called, to pick which
            // cancel actions run. Cancel commits the shown selection, passing a null difficulty
            // with the easy flag when easy mode is shown.
            bool hasChanged = PersistentGameData.instance.allData.currentDifficultyIndex != currentSelectedIndex || (easyModeDisplay != PersistentGameData.instance.allData.easyModeEnabled);
            DifficultySystemManager.singleton.ChooseDifficulty(easyModeDisplay ? null : DifficultySystemManager.singleton.data.GetDifficulty(currentSelectedIndex), easyModeDisplay);
            // Teardown: ends interactive mode, clears the cooldown, turns off the menu input rule,
            // lets the NPC restore its prompt and the player UI, and hides this module.
            SwitchToInteractiveMode(false);
            noInputTiming = 0;
            DAPauseManager.singleton.EnableMenuInputRule(false);
            DifficultyNPC?.QuitInteractiveMode();
            HideUI(false);
            if (hasChanged)
            {
                onCancelChangeDiffAction?.Execute(this);
            }
            else
            {
                onCancelNoChangeAction?.Execute(this);
            }
            return;
        }

        float xInput = GetHorizontalInput();

        // Above the threshold the arrow in the push direction is flagged even when the cooldown
        // blocks an actual move; below it both visible arrows drop their flag.
        if (Mathf.Abs(xInput) >= inputValueThreshold)
        {
            OnHorizontalInput(xInput > 0);

            if (rightArrowObj.activeInHierarchy)
                rightArrowAnimator.SetBool(selectedAnimParam, xInput > 0);
            if (leftArrowObj.activeInHierarchy)
                leftArrowAnimator.SetBool(selectedAnimParam, xInput < 0);
        }
        else
        {
            if (leftArrowObj.activeInHierarchy)
                leftArrowAnimator.SetBool(selectedAnimParam, false);
            if (rightArrowObj.activeInHierarchy)
                rightArrowAnimator.SetBool(selectedAnimParam, false);
        }

        // Uses unscaled time so the cooldown still runs if the game's time scale is zero.
        if (noInputTiming > 0) noInputTiming -= Time.unscaledDeltaTime;
    }

    /// <summary>
    /// up is true for rightward input, and nothing moves until the cooldown has expired. Easy mode
    /// transitions come first: right from easy mode goes to index 0, left from index 0 enters easy
    /// mode, and in both cases the stepping below is skipped.
    /// </summary>
    private void OnHorizontalInput(bool up)
    {
        bool hasMoved = false;
        if ((up && noInputTiming <= 0) || (!up && noInputTiming <= 0))
        {
            if (up && easyModeDisplay)
            {
                easyModeDisplay = false;
                currentSelectedIndex = 0;
                hasMoved = true;
            }
            else if (!up && !easyModeDisplay && currentSelectedIndex == 0)
            {
                easyModeDisplay = true;
                hasMoved = true;
            }

            bool canMoveUp = DifficultySystemManager.singleton.HasUnlockHigherDiff(currentSelectedIndex);
            bool canMoveDown = DifficultySystemManager.singleton.HasUnlockLowerDiff(currentSelectedIndex);

            if ((up && canMoveUp) || (!up && canMoveDown))
            {
                if (hasMoved == false)
                {
                    // Steps one index at a time past locked ones: from index 1 going right with 2
                    // locked and 3 unlocked, it lands on 3. It runs only after canMoveUp or
                    // canMoveDown reported an unlocked index in that direction.
                    do
                    {
                        currentSelectedIndex += up ? 1 : -1;
                        hasMoved = true;
                    } while (!DifficultySystemManager.singleton.HasUnlockDifficulty(currentSelectedIndex));
                }
            }
        }

        if (hasMoved)
        {
            OnChangeDiff(currentSelectedIndex, easyModeDisplay);

            // Restarts the cooldown and cancels any pending arrow refresh before a new one starts.
            noInputTiming = timeWithNoInput;
            StopAllCoroutines();

            // Only the arrow opposite the pressed side is refreshed now; the pressed arrow is
            // refreshed by the coroutine once its animation settles.
            RefreshArrows(!up, up);
            StartCoroutine(WaitArrowEndAnimToCheckState(up ? rightArrowAnimator : leftArrowAnimator, up));
            RefreshUI();
        }
    }

    private void OnChangeDiff(int selectedIndex, bool easyMode)
    {
        onChangeDiffAction?.Execute(this);
        if(easyMode)
        {
            onEasyModeChoosed?.Execute(this);
        }else
        {
            // Difficulties whose index lies past the end of onSelectSpecificDiffAction get no
            // specific action; null entries are skipped.
            if (currentSelectedIndex < onSelectSpecificDiffAction.Length)
            {
                onSelectSpecificDiffAction[currentSelectedIndex]?.onSelectAction?.Execute(this);
            }
        }
        DifficultyNPC?.OnDifficultyChange(selectedIndex, easyMode);
    }

    private bool IsCancelInputPressed()
    {
        if (!IsInInteractiveMode) return false;

        return ReInput.players.GetPlayer(0).GetButtonDown(RewiredActions.UICancel);
    }

    private float GetHorizontalInput()
    {
        if (!IsInInteractiveMode) return 0;

        return ReInput.players.GetPlayer(0).GetAxis(RewiredActions.UIHorizontal);
    }

    /// <summary>
    /// Waits one frame so the animator can leave its current state, then polls each frame until it
    /// is in the idle or selected state before refreshing that arrow.
    /// </summary>
    IEnumerator WaitArrowEndAnimToCheckState(Animator animator, bool right)
    {
        yield return null;

        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(idleStateName) && !animator.GetCurrentAnimatorStateInfo(0).IsName(selectedStateName))
            yield return null;

        RefreshArrows(right, !right);
    }

    /// <summary>
    /// Turning every group off and back on, then forcing an immediate rebuild of each group and
    /// finally of this module's RectTransform, makes sizes match texts changed this frame.
    /// </summary>
    void RebuildLayouts()
    {
        foreach (LayoutGroup layout in layoutGroups)
        {
            layout.enabled = false;
        }
        foreach (LayoutGroup layout in layoutGroups)
        {
            layout.enabled = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(this.transform as RectTransform);
    }

    void DisableEffectsTexts()
    {
        for (int i = 0; i < difficultyEffects.Count; ++i)
        {
            difficultyEffects[i].gameObject.SetActive(false);
        }
    }

    #endregion
}
