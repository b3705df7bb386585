/*
 * A serializable container of the machine's options and achievements, with getters that recreate
 * either part when it is null.
 */
using System;

/// <summary>
/// What is saved for the machine rather than for a slot: the options and the achievements.
/// </summary>
[Serializable]
public class SystemSaveData
{
    [Serializable]
    public class OptionData
    {
        /// <summary>
        /// Starts as the display's current resolution when constructed; loaded values replace it.
        /// </summary>
        public int resolutionW = UnityEngine.Screen.currentResolution.width;
        public int resolutionH = UnityEngine.Screen.currentResolution.height;
        public string textLanguage;
        public bool fullScreen = true;
        public bool vSync = true;
        public float generalVolume = 1f;
        public float musicVolume = 1f;
        public float sfxVolume = 1f;
        public float voiceVolume = 1f;
        public bool vibration = true;
        public string keyBindings;
    }

    public OptionData optionData = new OptionData();
    public AchievementSaveData achievementData = new AchievementSaveData();

    /// <summary>
    /// Lazily replaces a null part, for example after loading data that lacked it, so callers never
    /// get null.
    /// </summary>
    public OptionData GetOptionData => optionData ?? (optionData = new OptionData());
    public AchievementSaveData AchievementData => achievementData ?? (achievementData = new AchievementSaveData());
}
