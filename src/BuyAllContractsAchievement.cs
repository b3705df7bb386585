/*
 * Keeps a running total of bought contracts in achievement data slot 0 and grants the achievement
 * once it reaches GetTotalContractAmount. Each filtered event increments the total, or seeds it
 * from GetAllBoughtContractsAmount while it is zero or below. EffectiveCheckSave is hooked to the
 * first player spawn by CheckSave, and there it replaces the total with the manager's count and
 * unhooks itself.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class BuyAllContractsAchievement : GameRunEventAchievement
{
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

            // Example: a stored total of 0 with 5 bought contracts becomes 5. A stored 5 becomes 6
            // with no query to the manager.
            if (achData.totalContracts <= 0)
            {
                achData.totalContracts = ContractorManager.singleton.GetAllBoughtContractsAmount();
            }
            else
            {
                achData.totalContracts++;
            }

            if (achData.totalContracts >= ContractorManager.singleton.GetTotalContractAmount())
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
        // Reconciling with the manager corrects any mismatch between the incremental total and the
        // contracts actually bought.
        int amount = ContractorManager.singleton.GetAllBoughtContractsAmount();
        if (amount != achData.totalContracts)
        {
            achData.totalContracts = amount;
        }

        if (achData.totalContracts >= ContractorManager.singleton.GetTotalContractAmount())
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // The handler removes itself, so one CheckSave call gives one reconciliation.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
