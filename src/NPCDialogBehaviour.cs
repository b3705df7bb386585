using System;
using UnityEngine;
using Magic;
using Magic.UI;
using Magic.Helpers;

/// <summary>
/// Managed an NPC dialog
/// </summary>
public abstract class NPCDialogBehaviour : MagicBehavior
{
    public int SkipInput { get; set; }
    public bool CanSkipDialog { get; set; }
    public bool DialogInProgress { get; private set; } = false;

    public NPCDialogManagerBehaviour dialogManager;

    protected DialogData CurrentDialog { get; private set; } = null;

    public Action DialogStartEvent;
    public Action DialogEndEvent;

    private DebugUIDataStruc debugUIData = new DebugUIDataStruc();

    /// <summary>
    /// Start a dialog
    /// </summary>
    /// <param name="dialog">Dialog to play</param>
    public void StartDialog(DialogData dialog)
    {
        // A second dialog is ignored while one plays; it is not queued.
        if (DialogInProgress)
        {
            // Error
            return;
        }
        if (dialog == null)
        {
            // Error
            return;
        }

        // Start dialog
        DialogInProgress = true;
        CurrentDialog = dialog;
        // Listeners run before OnDialogStart, so they see CurrentDialog already set.
        DialogStartEvent?.Invoke();
        OnDialogStart();
        DebugDisplay(true);
    }

	public virtual void ForceStopDialog()
	{
        // Safe to call when idle, because OnDialogEnd returns early without an active dialog.
        OnDialogEnd();
	}

	/// <summary>
	/// Implement this method to manage start of the dialog in each dialog class
	/// </summary>
	protected abstract void OnDialogStart();

    /// <summary>
    /// Called at the end of the dialogs
    /// </summary>
    protected virtual void OnDialogEnd()
    {
        if (!DialogInProgress || CurrentDialog == null)
            return;

        DialogInProgress = false;
        // The end event fires while CurrentDialog is still set, so listeners can read it.
        DialogEndEvent?.Invoke();
        // A listener may have started the next dialog; leave it untouched.
        if (DialogInProgress)
            return;
        CurrentDialog = null;

        // Debug display
        DebugDisplay(false);
    }

    /// <summary>
    /// Manage old and new mood of the speaker defined in each diologm lign
    /// </summary>
    /// <param name="oldLine"></param>
    /// <param name="newLine"></param>
    protected void OnNextLine(DialogLine oldLine, DialogLine newLine)
    {
        // Eval mood
        CharacterDialogData.MoodParams oldMoodParam = oldLine?.GetMoodParams();
        // Either line may be null at the start or end of a dialog; a null line has no mood and no
        // actions.
        CharacterDialogData.MoodParams newMoodParam = newLine?.GetMoodParams();
        if (oldMoodParam != null)
            oldMoodParam.endAnimationActions?.Execute(this);
        if (newMoodParam != null)
            newMoodParam.beginAnimationActions?.Execute(this);

        // Speaker Animator
        var oldLineAnimator = dialogManager ? dialogManager.GetSpeakerAnimatorForLine(oldLine) : null;
        var newLineAnimator = dialogManager ? dialogManager.GetSpeakerAnimatorForLine(newLine) : null;
        // Actions run on the speaker's animator when one is found, otherwise on this behaviour, so
        // their coroutines follow that object.
        var oldUpdatableComp = oldLineAnimator == null ? (MonoBehaviour)this : oldLineAnimator.animator;
        var newUpdatableComp = newLineAnimator == null ? (MonoBehaviour)this : newLineAnimator.animator;

        // Stop in event
        oldLine?.updatableActions?.StopAll(oldUpdatableComp);

        // Start out event
        newLine?.actionsToLaunch?.Execute(newUpdatableComp);

        // Start in event
        newLine?.updatableActions?.StartAll(newUpdatableComp);

        // Mood stuff
        if (oldMoodParam == newMoodParam)
            return;

        int hasInParam = Animator.StringToHash("HasInAnim");
        int hasOutParam = Animator.StringToHash("HasOutAnim");

        // Disable Animation
        if (oldLineAnimator != null && oldMoodParam != null)
        {
            int animParam = Animator.StringToHash(oldMoodParam.mood.ToString());
            oldLineAnimator.animator.SetBool(animParam, false);
        }

        // Enable Animation
        if (newLineAnimator != null && newMoodParam != null)
        {
            int animParam = Animator.StringToHash(newMoodParam.mood.ToString());
            newLineAnimator.animator.SetBool(animParam, true);

            if (newMoodParam.hasInAnimation)
            {
                newLineAnimator.animator.SetTrigger(hasInParam);
            }
            if (newMoodParam.hasOutAnimation)
            {
                // The out trigger is set one frame after the in trigger, so the animator can enter
                // the in state before the out trigger is queued.
                MagicUtility.RunNextFrame(() =>
                {
                    newLineAnimator.animator.SetTrigger(hasOutParam);
                });
            }
        }
    }

    /// <summary>
    /// Enable or disable updatable game action (i.e. localized updater of actions)
    /// </summary>
    /// <param name="line"></param>
    /// <param name="enable"></param>
    protected void EnableUpdatableGameActionOnLine(DialogLine line, bool enable)
    {
        var lineAnimator = dialogManager ? dialogManager.GetSpeakerAnimatorForLine(line) : null;
        var updatableComp = lineAnimator == null ? (MonoBehaviour)this : lineAnimator.animator;
        if (enable)
        {
            line?.updatableActions?.StartAll(updatableComp);
        }
        else
        {
            line?.updatableActions?.StopAll(updatableComp);
        }
    }

    internal void DebugDisplay(bool display)
    {
        var uiModule = (DebugUIAll)SingletonNoEdit<UIModuleManager>.singleton.GetModule("DebugUI");
        // With display false the entry is cleared, and ending the dialog nulls CurrentDialog only
        // after this call.
        debugUIData.value = CurrentDialog?.name;
        if (uiModule != null)
            uiModule.DebugScriptToUiText["Current Dialog"] = display ? debugUIData : null;
    }

    protected override void LinkAllDependencies()
    {
        if (dialogManager == null) dialogManager = controller.GetComponentInChildren<NPCDialogManagerBehaviour>();
    }
}
