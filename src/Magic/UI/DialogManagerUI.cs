using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>
    /// Plays a dialog's lines one after the other in the dialog box. A line is written out; a
    /// press writes the rest at once, and once written the next press (or, without confirmation,
    /// the delay) moves to the next line. The last line ends the dialog. The lines' actions are
    /// the listeners' to run.
    /// </summary>
    public class DialogManagerUI : SingletonNoEdit<DialogManagerUI>
    {
        public DialogTextUI dialogTextUI;
        public UIFollowWorldPosition followWorldPosition;

        private List<DialogLine> lines;
        private int lineIndex = -1;
        private bool needConfirmation;
        private bool forceStayBlocked;
        private float autoNextDelay;
        private float completedTime;
        private bool lineCompleted;
        private GameObject shownDuringDialog;
        private bool hideName;
        private int launchFrame;

        public event Action onDialogEnd;
        /// <summary>The line left (null for the first) and the line shown.</summary>
        public event Action<DialogLine, DialogLine> onNextLine;
        /// <summary>A line is fully written.</summary>
        public event Action<DialogLine> onLineCompleted;

        /// <summary>Set while an NPC talks in a speech bubble rather than in the dialog box.</summary>
        public bool IsInBubbleDialog { get; set; }

        public DialogLine CurrentLine => lines != null && lineIndex >= 0 && lineIndex < lines.Count ? lines[lineIndex] : null;

        public bool IsDialogActive()
        {
            return lines != null;
        }

        /// <param name="timeBeforeNextLine">Seconds a written line stays without confirmation; below zero, the box's default.</param>
        /// <param name="followTarget">The box follows this transform on screen when given.</param>
        /// <param name="hideSpeakerName">The speaker's name is not shown.</param>
        /// <param name="shownObject">Active while the dialog runs, e.g. a portrait.</param>
        /// <param name="forceStayBlocked">Every line waits for the player's press, whatever needConfirmation says.</param>
        public void LaunchDialog(List<DialogLine> dialogLines, bool needConfirmation = true, float timeBeforeNextLine = -1f, Transform followTarget = null, bool hideSpeakerName = false, GameObject shownObject = null, bool forceStayBlocked = false)
        {
            if (IsDialogActive())
                EndOfDialog();
            if (dialogLines == null || dialogLines.Count == 0)
            {
                onDialogEnd?.Invoke();
                return;
            }
            lines = dialogLines;
            launchFrame = Time.frameCount;
            this.needConfirmation = needConfirmation;
            this.forceStayBlocked = forceStayBlocked;
            autoNextDelay = timeBeforeNextLine >= 0f || dialogTextUI == null ? timeBeforeNextLine : dialogTextUI.defaultAutoNextDelay;
            hideName = hideSpeakerName;
            if (followWorldPosition)
            {
                followWorldPosition.objectToFollow = followTarget;
                followWorldPosition.enabled = followTarget != null;
            }
            shownDuringDialog = shownObject;
            if (shownDuringDialog)
                shownDuringDialog.SetActive(true);
            if (dialogTextUI)
                dialogTextUI.DisplayUI();
            lineIndex = 0;
            ShowCurrentLine();
        }

        /// <summary>
        /// Shows the next line and raises onNextLine, or, after the last, raises onNextLine with
        /// no new line and ends the dialog. The first line is shown by LaunchDialog without the
        /// event: its caller starts it.
        /// </summary>
        public void NextLine()
        {
            if (!IsDialogActive())
                return;
            DialogLine old = CurrentLine;
            lineIndex++;
            DialogLine line = CurrentLine;
            if (line != null)
                ShowCurrentLine();
            onNextLine?.Invoke(old, line);
            if (line == null)
                EndOfDialog();
        }

        private void ShowCurrentLine()
        {
            lineCompleted = false;
            if (dialogTextUI)
                dialogTextUI.ShowLine(CurrentLine, !hideName);
        }

        public void EndOfDialog()
        {
            if (!IsDialogActive())
                return;
            lines = null;
            lineIndex = -1;
            if (dialogTextUI)
                dialogTextUI.HideUI();
            if (shownDuringDialog)
                shownDuringDialog.SetActive(false);
            shownDuringDialog = null;
            onDialogEnd?.Invoke();
        }

        private void Update()
        {
            // The press that launched the dialog does not also skip its first line.
            if (!IsDialogActive() || Time.frameCount == launchFrame)
                return;
            bool pressed = dialogTextUI && dialogTextUI.PlayerPressToNextDialog();
            bool written = !dialogTextUI || dialogTextUI.IsLineComplete;
            if (!written && pressed)
            {
                dialogTextUI.CompleteLine();
                written = true;
                pressed = false;
            }
            if (!written)
                return;
            if (!lineCompleted)
            {
                lineCompleted = true;
                completedTime = Time.unscaledTime;
                onLineCompleted?.Invoke(CurrentLine);
                if (!IsDialogActive())
                    return;
            }
            bool waitsForPress = needConfirmation || forceStayBlocked;
            if (pressed || (!waitsForPress && Time.unscaledTime - completedTime >= autoNextDelay))
                NextLine();
        }
    }
}
