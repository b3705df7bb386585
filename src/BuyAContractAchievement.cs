/*
 * Grants the achievement once saved progress shows at least one bought contract. CheckSave only
 * hooks the test, which runs when the first player spawns.
 */
using Magic;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class BuyAContractAchievement : GameRunEventAchievement
{
    public override void CheckSave()
    {
        PlayerSpawner.ToDoOnFirstPlayerSpawn += EffectiveCheckSave;
    }

    public void EffectiveCheckSave(UserControllableSimple user)
    {
        if (ContractorManager.singleton.GetAllBoughtContractsAmount() > 0)
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        // Unhooking here makes the test run once for each CheckSave call.
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
