/*
 * Tracks bought cape contracts in achievement data slot 0 and grants the achievement when that
 * count reaches CapeContractsAmount. Each filtered event raises the stored count by one, or seeds
 * it from the contract manager while it is zero or below. The save check is hooked to the first
 * player spawn by CheckSave, and there it overwrites the count with the manager's figure and then
 * unhooks itself.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class BuyAllCapesContractsAchievement : GameRunEventAchievement
{
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

            // Example: with a stored count of 0 and the manager reporting 2 capes, the count
            // becomes 2. A stored count of 2 becomes 3 without asking the manager.
            if (achData.capesUnlocked <= 0)
            {
                achData.capesUnlocked = ContractorManager.singleton.GetBoughtContractAmountByWeaponType(ContractData.WType.CAPE);
            }
            else
            {
                achData.capesUnlocked++;
            }

            if (achData.capesUnlocked >= ContractorManager.singleton.CapeContractsAmount)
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
        // The manager's figure is taken as the truth here, which discards any drift left by the
        // increments in CheckRecievedEvent.
        int amount = ContractorManager.singleton.GetBoughtContractAmountByWeaponType(ContractData.WType.CAPE);
        if(amount != achData.capesUnlocked)
        {
            achData.capesUnlocked = amount;
        }

        if (achData.capesUnlocked >= ContractorManager.singleton.CapeContractsAmount)
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // Removing the handler keeps this resync from running again on later first spawns unless
        // CheckSave hooks it again.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
