using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog: its lines in order, how it is shown and the actions run around it. Saves and
/// instances know it by UniqueID, a stable hash of its guid.
/// </summary>
public class DialogData : SerializedGameData, IDatabaseSaved
{
    public enum EDialogFormat
    {
        Classic,
        Bubble
    }

    [Serializable]
    public class DialogLinesData
    {
        public List<DialogLine> dialogLines = new List<DialogLine>();
    }

    /// <summary>
    /// One press on the NPC before the dialog starts: its prompt verb (a localization term) and
    /// what it runs.
    /// </summary>
    [Serializable]
    public class InteractionStep
    {
        public string interactionVerb;
        public GameAction[] toLaunchOnInteraction;
    }

    [SerializeField] [HideInInspector]
    private string guid;

    public EDialogFormat dialogFormat = EDialogFormat.Classic;
    public DialogLinesData dialogLinesData = new DialogLinesData();
    public List<InteractionStep> interactionSteps = new List<InteractionStep>();

    /// <summary>
    /// Bubble dialogs only: the player cannot jump while it plays.
    /// </summary>
    public bool disableJumpInput;

    /// <summary>
    /// Bubble dialogs only: the camera is drawn toward the speaker while it plays.
    /// </summary>
    public bool useCameraInfluence;

    public UpdatableGameActionGroup updatablesActions = new UpdatableGameActionGroup();
    public GameAction[] onReadGameActions;

    /// <summary>
    /// An asset made without a guid falls back on its name, which is just as stable.
    /// </summary>
    public string GetGuid()
    {
        return string.IsNullOrEmpty(guid) ? name : guid;
    }

    /// <summary>
    /// A hash of the guid, so it is the same in every run, unlike string.GetHashCode.
    /// </summary>
    public int UniqueID => Flag.StableHash(GetGuid());

    /// <summary>
    /// Takes the content of otherDialog; the guid stays this asset's own.
    /// </summary>
    public virtual void Copy(DialogData otherDialog)
    {
        if (otherDialog == null)
            return;

        dialogFormat = otherDialog.dialogFormat;
        dialogLinesData = new DialogLinesData { dialogLines = new List<DialogLine>(otherDialog.dialogLinesData.dialogLines) };
        interactionSteps = new List<InteractionStep>(otherDialog.interactionSteps);
        disableJumpInput = otherDialog.disableJumpInput;
        useCameraInfluence = otherDialog.useCameraInfluence;
        updatablesActions = otherDialog.updatablesActions;
        onReadGameActions = otherDialog.onReadGameActions;
    }

    /// <summary>
    /// Adds the speaker of every line.
    /// </summary>
    public void FillParticipants(ref HashSet<CharacterDialogData> participants)
    {
        if (participants == null)
            participants = new HashSet<CharacterDialogData>();

        foreach (DialogLine line in dialogLinesData.dialogLines)
        {
            if (line?.speaker?.speakerData != null)
                participants.Add(line.speaker.speakerData);
        }
    }
}
