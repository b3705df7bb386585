/*
 * Timeline behaviour that picks one dialog at graph start and plays it when its clip is reached.
 * It picks the highest-priority dialog that DialogManager allows and breaks ties at random. While
 * the clip has weight, it launches the dialog through DialogManagerUI and holds the root playable
 * at speed 0 until the dialog ends. It also highlights the current speaker on the
 * BossVersusScreenUI bound to the track. When the dialog ends, it reports the dialog as read,
 * unsubscribes, and resumes the timeline.
 */
using Magic.Helpers;
using Magic.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class SelectableDialogTimelineBehavior : PlayableBehaviour
{
    /// <summary>
    /// A line whose speaker is this character highlights Left; any other speaker highlights Right.
    /// </summary>
    public CharacterDialogData leftSpeakerData;
    protected PlayableDirector director;
    protected SelectableDialogData selectedDialog;
    protected bool dialogLaunched;
    protected bool dialogEnd;

    public List<SelectableDialogData> possiblesDialogs = new List<SelectableDialogData>();

    protected BossVersusScreenUI versusScreenUI;

    private DebugUIDataStruc debugUIData = new DebugUIDataStruc();

    public override void OnPlayableCreate(Playable playable)
    {
        // Assumes the graph's resolver is a PlayableDirector; otherwise director is null and
        // OnDialogEnd returns early.
        director = playable.GetGraph().GetResolver() as PlayableDirector;
    }

    public override void OnGraphStart(Playable playable)
    {
        base.OnGraphStart(playable);
        if (Application.isPlaying)
        {
            // ChooseDialog keeps an already chosen dialog, so later graph starts reuse it.
            ChooseDialog();
        }
            
        dialogEnd = false;
        dialogLaunched = false;
    }


    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);



        if (!Application.isPlaying)
            return;

        // playerData is the track binding, a BossVersusScreenUI. It is cached while the clip is
        // active and cleared once the weight drops to zero.
        if (info.weight > 0)
        {
            if (versusScreenUI == null)
            {
                versusScreenUI = playerData as BossVersusScreenUI;
            }
            LaunchDialog();
            // The timeline is paused while the chosen dialog runs. If no dialog was chosen, or the
            // dialog has ended, it plays at normal speed.
            if (Application.isPlaying && !dialogEnd && selectedDialog != null)
            {
                director.playableGraph.GetRootPlayable(0).SetSpeed(0);
            }
            else
            {
                director.playableGraph.GetRootPlayable(0).SetSpeed(1);
            }
        }
        else
        {
            versusScreenUI = null;
        }
    }

    /// <summary>
    /// The flags make this launch once per graph start. Any dialog already active is ended first so
    /// its end event fires before this behaviour subscribes.
    /// </summary>
    private void LaunchDialog()
    {
        if (!dialogLaunched && !dialogEnd && selectedDialog != null)
        {
            if (DialogManagerUI.singleton.IsDialogActive())
                DialogManagerUI.singleton.EndOfDialog();

            DialogManagerUI.singleton.onDialogEnd += OnDialogEnd;
            DialogManagerUI.singleton.onNextLine += OnNextLine;
            DialogManagerUI.singleton.onLineCompleted += OnNextLine;

            DialogManagerUI.singleton.LaunchDialog(selectedDialog.dialogLinesData.dialogLines,
                forceStayBlocked: true);

            dialogLaunched = true;
            dialogEnd = false;
            HandleDialogActions(true);

            // Called by hand for the first line so its actions start and its speaker is
            // highlighted.
            if (selectedDialog.dialogLinesData.dialogLines.Count > 0)
                OnNextLine(null, selectedDialog.dialogLinesData.dialogLines[0]);

            DebugDisplay(true);
        }
    }

    /// <summary>
    /// Stops the old line's actions before starting the new one's, then highlights the new speaker.
    /// </summary>
    private void OnNextLine(DialogLine oldLine, DialogLine newline)
    {
        if (oldLine != null)
            oldLine.updatableActions.StopAll(DialogManagerUI.singleton);
        if (newline != null)
            newline.updatableActions.StartAll(DialogManagerUI.singleton);

        if (newline != null)
        {
            versusScreenUI.HightlightCharacter(newline.speaker.speakerData == leftSpeakerData ?
                DA_TimelineDialogBehaviour.CharacterToHighlight.Left : DA_TimelineDialogBehaviour.CharacterToHighlight.Right);
        }
    }

    private void OnNextLine(DialogLine line)
    {
        if (line != null)
            line.updatableActions.StopAll(DialogManagerUI.singleton);
    }

    /// <summary>
    /// The dialogEnd guard makes the read report and unsubscription happen once even if the end
    /// event fires again.
    /// </summary>
    private void OnDialogEnd()
    {
        if (director == null)
            return;

        if (!dialogEnd)
        {
            HandleDialogActions(false);

            DialogManager.singleton.OnDialogRead(selectedDialog);

            DialogManagerUI.singleton.onDialogEnd -= OnDialogEnd;
            DialogManagerUI.singleton.onNextLine -= OnNextLine;
            DialogManagerUI.singleton.onLineCompleted -= OnNextLine;

            versusScreenUI.HightlightCharacter(DA_TimelineDialogBehaviour.CharacterToHighlight.Both);

            dialogEnd = true;
            dialogLaunched = false;

            director.playableGraph.GetRootPlayable(0).SetSpeed(1);

            DebugDisplay(false);
        }
    }

    protected void HandleDialogActions(bool start)
    {
        if (selectedDialog == null)
            return;

        if (start)
            selectedDialog.updatablesActions?.StartAll(DialogManagerUI.singleton);
        else
            selectedDialog.updatablesActions?.StopAll(DialogManagerUI.singleton);
    }

    /// <summary>
    /// Example: possible dialogs at priorities 3, 5 and 5 give a random pick between the two at 5.
    /// If none are possible, an error is logged and selectedDialog stays null, so ProcessFrame lets
    /// the timeline run on.
    /// </summary>
    private void ChooseDialog()
    {
        CheckForceDialog();
        if (selectedDialog != null)
            return;

        int highestPriority = int.MinValue;
        var highPriorityDialogs = new List<SelectableDialogData>();
        foreach (var dialog in possiblesDialogs)
        {
            if (DialogManager.singleton.IsDialogPossible(dialog))
            {
                if (dialog.priority > highestPriority)
                {
                    highestPriority = dialog.priority;
                    highPriorityDialogs.Clear();
                    highPriorityDialogs.Add(dialog);
                }
                else if (dialog.priority == highestPriority)
                    highPriorityDialogs.Add(dialog);
            }
        }
        if (highPriorityDialogs.Count > 0)
            selectedDialog = highPriorityDialogs[UnityEngine.Random.Range(0, highPriorityDialogs.Count)];
        else
            MagicDebug.DebugLogError("No dialog found for this timeline !", director);
    }

    /// <summary>
    /// Shows or clears the "Current Dialog" entry in the debug UI module.
    /// </summary>
    internal void DebugDisplay(bool display)
    {
        var debugUi = (DebugUIAll)UIModuleManager.singleton.GetModule("DebugUI");
        debugUIData.value = selectedDialog?.name;
        if (debugUi != null)
            debugUi.DebugScriptToUiText["Current Dialog"] =
                display ? debugUIData : null;
    }

    private void CheckForceDialog()
    {
    }
}
