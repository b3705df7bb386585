using System.Collections.Generic;

public class AchievementList : SingletonScriptableObject<AchievementList>
{
    public List<AchievementData> achievements = new List<AchievementData>();

    /// <summary>
    /// Null when no achievement has that unique name.
    /// </summary>
    public AchievementData GetAchievement(string uniqueName)
    {
        return achievements.Find(data => data != null && data.uniqueName == uniqueName);
    }
}
