using System;
using UnityEngine;

/// <summary>
/// One line of a dialog: who says it in which mood, the text's localization term, and the actions
/// that run while it shows.
/// </summary>
[Serializable]
public class DialogLine
{
    [Serializable]
    public class Speaker
    {
        public CharacterDialogData speakerData;

        /// <summary>
        /// Name of one of the speaker's moods; empty for the speaker's first mood.
        /// </summary>
        public string mood;
    }

    public Speaker speaker = new Speaker();
    public string line;

    /// <summary>
    /// Run once when the line shows.
    /// </summary>
    public GameAction[] actionsToLaunch;

    /// <summary>
    /// Run while the line shows.
    /// </summary>
    public UpdatableGameActionGroup updatableActions = new UpdatableGameActionGroup();

    public CharacterDialogData.MoodParams GetMoodParams()
    {
        return speaker?.speakerData != null ? speaker.speakerData.GetMoodParams(speaker.mood) : null;
    }
}
