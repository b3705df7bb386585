/*
 * Tracks bought spell contracts in achievement data slot 0 and grants the achievement once the
 * count reaches SpellContractsAmount. A filtered event increments the stored count, or seeds it
 * from the manager's spell count while it is zero or below. CheckSave hooks a save check to the
 * first player spawn, which resets the count to the manager's figure, tests the threshold and then
 * unhooks.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class BuyAllSpellsContractsAchievement : GameRunEventAchievement
{
    public override void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, this.eventFilters, this.filterBehavior))
        {
            DeathApPlayerData.DAAchievementData achData = DeathApPlayerData.Instance.GetAchievementData(0);

            // Example: stored 0 with the manager reporting 3 spells gives 3. Stored 3 gives 4 with
            // no manager query.
            if (achData.spellsUnlocked <= 0)
            {
                achData.spellsUnlocked = ContractorManager.singleton.GetBoughtContractAmountByWeaponType(ContractData.WType.SPELL);
            }
            else
            {
                achData.spellsUnlocked++;
            }

            if(achData.spellsUnlocked >= ContractorManager.singleton.SpellContractsAmount)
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
        // The manager's spell count overrides whatever the event increments produced.
        int amount = ContractorManager.singleton.GetBoughtContractAmountByWeaponType(ContractData.WType.SPELL);
        if (amount != achData.spellsUnlocked)
        {
            achData.spellsUnlocked = amount;
        }

        if (achData.spellsUnlocked >= ContractorManager.singleton.SpellContractsAmount)
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // The handler runs once per CheckSave because it removes itself.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
