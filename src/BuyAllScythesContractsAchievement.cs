/*
 * Tracks bought scythe contracts in achievement data slot 0 and grants the achievement when the
 * count reaches ScytheContractsAmount. Each filtered event bumps the stored count, seeding it from
 * the contract manager's scythe count while it is zero or below. At the first player spawn after
 * CheckSave, the count is reset to the manager's figure, the threshold is tested, and the handler
 * unhooks itself.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class BuyAllScythesContractsAchievement : GameRunEventAchievement
{
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

            // Example: stored 0 with the manager reporting 1 scythe gives 1. Stored 1 gives 2 and
            // the manager is not queried.
            if (achData.scythesUnlocked <= 0)
            {
                achData.scythesUnlocked = ContractorManager.singleton.GetBoughtContractAmountByWeaponType(ContractData.WType.SCYTHE);
            }
            else
            {
                achData.scythesUnlocked++;
            }

            if (achData.scythesUnlocked >= ContractorManager.singleton.ScytheContractsAmount)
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
        // Resyncing to the manager here is what makes the saved count authoritative at load time.
        int amount = ContractorManager.singleton.GetBoughtContractAmountByWeaponType(ContractData.WType.SCYTHE);
        if (amount != achData.scythesUnlocked)
        {
            achData.scythesUnlocked = amount;
        }

        if (achData.scythesUnlocked >= ContractorManager.singleton.ScytheContractsAmount)
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // Unhooking prevents repeated resyncs on later first spawns.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
