using System;
using Magic.Gameplay;

/// <summary>
/// One achievement of the list: the name the game knows it by, its condition and its id on each
/// platform.
/// </summary>
[Serializable]
public class AchievementData
{
    [Serializable]
    public class PlatformIds
    {
        public string steamID;
    }

    public string uniqueName;
    public Achievement achievement;
    public PlatformIds idPerPlatform = new PlatformIds();
}
