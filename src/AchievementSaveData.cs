using System;
using System.Collections.Generic;

/// <summary>
/// The achievements activated on this machine, by unique name, each with whether the platform
/// has confirmed it.
/// </summary>
[Serializable]
public class AchievementSaveData
{
    public Dictionary<string, bool> achievementsActivated = new Dictionary<string, bool>();

    public void SetSent(AchievementData achievement, bool sent)
    {
        achievementsActivated[achievement.uniqueName] = sent;
    }
}
