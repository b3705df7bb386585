/*
 * Runs a dialog from a timeline clip and holds the whole timeline while it lasts. The first
 * weighted frame in play mode calls LaunchDialog, which opens the dialog in the DialogManagerUI
 * singleton and subscribes to its line and end events. ProcessFrame then keeps the root playable
 * at speed 0. OnNextLine swaps the per-line actions, and OnDialogEnd unsubscribes, stops all
 * actions, reports the dialog read and restores speed 1. The two flags are reset at each graph
 * start, so the dialog runs once per play.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.UI;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Plays its dialog in the dialog window when the clip starts and holds the timeline until the
/// dialog ends, which records it as read.
/// </summary>
[Serializable]
public class TimelineDialogBehaviour : PlayableBehaviour
{
    public DialogData dialog;

    protected PlayableDirector director;

    /// <summary>
    /// The two flags give three states: not launched and not ended means the dialog launches on the
    /// next processed frame, launched but not ended holds the speed at 0, and ended lets the clip
    /// play on.
    /// </summary>
    private bool dialogLaunched;
    private bool dialogEnd;
    private DialogLine currentLine;

    public override void OnPlayableCreate(Playable playable)
    {
        director = playable.GetGraph().GetResolver() as PlayableDirector;
    }

    public override void OnGraphStart(Playable playable)
    {
        base.OnGraphStart(playable);
        dialogLaunched = false;
        dialogEnd = false;
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);

        if (!Application.isPlaying || info.weight <= 0 || dialog == null || director == null)
            return;

        if (!dialogLaunched && !dialogEnd)
            LaunchDialog(playerData);

        // Setting the root playable's speed pauses every track of the director, not only this
        // clip, for as long as the dialog is open.
        director.playableGraph.GetRootPlayable(0).SetSpeed(dialogLaunched && !dialogEnd ? 0 : 1);
    }

    /// <summary>
    /// playerData is the object bound to the clip's track.
    /// </summary>
    protected virtual void LaunchDialog(object playerData)
    {
        DialogManagerUI ui = DialogManagerUI.singleton;
        if (ui == null)
        {
            MagicDebug.DebugLogError("No dialog window to play the timeline dialog " + dialog.name + " !", director);
            dialogEnd = true;
            return;
        }

        // Any open dialog is closed before subscribing, so that dialog's end event cannot end this
        // one.
        if (ui.IsDialogActive())
            ui.EndOfDialog();

        ui.onDialogEnd += OnDialogEnd;
        ui.onNextLine += OnNextLine;

        dialogLaunched = true;
        dialog.updatablesActions?.StartAll(ui);

        List<DialogLine> lines = dialog.dialogLinesData.dialogLines;
        ui.LaunchDialog(lines, forceStayBlocked: true);
        if (lines.Count > 0)
            OnNextLine(null, lines[0]);
    }

    private void OnNextLine(DialogLine oldLine, DialogLine newLine)
    {
        oldLine?.updatableActions?.StopAll(DialogManagerUI.singleton);
        newLine?.actionsToLaunch?.Execute(DialogManagerUI.singleton);
        newLine?.updatableActions?.StartAll(DialogManagerUI.singleton);
        currentLine = newLine;
    }

    /// <summary>
    /// Called once when the dialog window closes; the timeline goes on from there.
    /// </summary>
    protected virtual void OnDialogEnd()
    {
        if (dialogEnd)
            return;

        DialogManagerUI ui = DialogManagerUI.singleton;
        ui.onDialogEnd -= OnDialogEnd;
        ui.onNextLine -= OnNextLine;
        dialog.updatablesActions?.StopAll(ui);
        currentLine?.updatableActions?.StopAll(ui);
        currentLine = null;

        dialogEnd = true;
        dialogLaunched = false;

        DialogManager.singleton?.OnDialogRead(dialog);

        // IsValid guards against a graph that was destroyed while the dialog was open.
        if (director != null && director.playableGraph.IsValid())
            director.playableGraph.GetRootPlayable(0).SetSpeed(1);
    }
}
