/*
 * At the first player spawn after CheckSave, grants the achievement when
 * PermanentUpgradesManager's current level is at least maxLevel. The handler then unhooks itself.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class MaxLevelAchievement : GameRunEventAchievement
{
    /// <summary>
    /// Compared with &gt;=, so reaching exactly this level qualifies.
    /// </summary>
    public int maxLevel;

    public override void CheckSave()
    {
        PlayerSpawner.ToDoOnFirstPlayerSpawn += EffectiveCheckSave;
    }

    public void EffectiveCheckSave(UserControllableSimple user)
    {
        if (PermanentUpgradesManager.singleton.GetCurrentLevel() >= this.maxLevel)
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
