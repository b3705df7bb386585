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
        public int resolutionW;
        public int resolutionH;
        public string textLanguage;
    }

    public OptionData optionData = new OptionData();
    public AchievementSaveData achievementData = new AchievementSaveData();

    public OptionData GetOptionData => optionData ?? (optionData = new OptionData());
    public AchievementSaveData AchievementData => achievementData ?? (achievementData = new AchievementSaveData());
}
