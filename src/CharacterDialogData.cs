using System;
using System.Collections.Generic;

/// <summary>
/// A character who speaks in dialogs, and the animations of each of their moods.
/// </summary>
public class CharacterDialogData : SerializedGameData
{
    /// <summary>
    /// The mood name is also the speaker animator's bool parameter.
    /// </summary>
    [Serializable]
    public class MoodParams
    {
        public string mood;
        public bool hasInAnimation;
        public bool hasOutAnimation;
        public GameAction[] beginAnimationActions;
        public GameAction[] endAnimationActions;
    }

    public string characterName;
    public List<MoodParams> moods = new List<MoodParams>();

    /// <summary>
    /// The mood of that name, null when there is none; an empty name gives the first mood.
    /// </summary>
    public MoodParams GetMoodParams(string mood)
    {
        if (string.IsNullOrEmpty(mood))
            return moods.Count > 0 ? moods[0] : null;

        foreach (MoodParams moodParams in moods)
        {
            if (moodParams != null && moodParams.mood == mood)
                return moodParams;
        }
        return null;
    }
}
