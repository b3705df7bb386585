/*
 * Counts bought renovator items in achievement data slot 0 and grants the achievement when the
 * count reaches RenovatorManager's total contract amount. Each filtered event adds one to the
 * stored count, or seeds it from RenovatorManager while it is zero or below. CheckSave defers a
 * resync to the first player spawn, where the count is set to the manager's figure before the same
 * threshold test runs.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class BuyAllRenovatorItemsAchievement : GameRunEventAchievement
{
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

            // Example: stored 0 with 4 bought items gives 4. Stored 4 gives 5 without consulting
            // RenovatorManager.
            if (achData.renovatorItemsUnlocked <= 0)
            {
                achData.renovatorItemsUnlocked = RenovatorManager.singleton.GetAllBoughtContracts();
            }
            else
            {
                achData.renovatorItemsUnlocked++;
            }

            if (achData.renovatorItemsUnlocked >= RenovatorManager.singleton.GetAllContractsAmount())
            {
                this.hasPassedFilters = true;
                AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
            }
        }
    }

    public override void CheckSave()
    {
        PlayerSpawner.ToDoOnFirstPlayerSpawn += EffectiveCheckSave;
    }

    public void EffectiveCheckSave(UserControllableSimple user)
    {
        DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);
        // The save path always trusts RenovatorManager, so a count skewed by events is replaced
        // here.
        int amount = RenovatorManager.singleton.GetAllBoughtContracts();
        if (amount != achData.renovatorItemsUnlocked)
        {
            achData.renovatorItemsUnlocked = amount;
        }

        if (achData.renovatorItemsUnlocked >= RenovatorManager.singleton.GetAllContractsAmount())
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // Self-unsubscription limits this to a single run per hook.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
