using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// How each status feedback shows: its name, keyword, HUD icon and the effect worn by the
/// controller. A status data's statuFeedback is an index in allFeedbacks.
/// </summary>
public class StatusFeedbackDataList : SingletonSerializedScriptableObject<StatusFeedbackDataList>
{
    [Serializable]
    public class IconSettings
    {
        public Sprite icon;
    }

    [Serializable]
    public class StatuFeedbackSettings
    {
        [I2Term]
        public string feebackNameTerm = "";
        /// <summary>
        /// The name of the KeywordsList entry that describes the status; empty for none.
        /// </summary>
        public string associatedKeyword = "";
        public bool useIcon;
        public IconSettings iconSettings = new IconSettings();
        /// <summary>
        /// Shown on the controller while the status runs; none when null.
        /// </summary>
        public GameObject vfxPrefab;
    }

    public List<StatuFeedbackSettings> allFeedbacks = new List<StatuFeedbackSettings>();

    private static readonly StatuFeedbackSettings none = new StatuFeedbackSettings();

    /// <summary>
    /// The settings at index; settings without name, icon or effect when there is none.
    /// </summary>
    public StatuFeedbackSettings GetFeedbackSettings(int index)
    {
        if (index < 0 || index >= allFeedbacks.Count || allFeedbacks[index] == null)
            return none;
        return allFeedbacks[index];
    }
}
