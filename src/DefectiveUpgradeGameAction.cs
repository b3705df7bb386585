/*
 * Picks one of the first player's equipped weapons whose level is above zero at random and lowers
 * it by one level. The forge upgrades of the old level are removed before those of the new level
 * are applied.
 */
using Foreclosed.Enumeration.Weapon;
using System;
using System.Collections.Generic;
using UnityEngine;

/// Action that reduce a weapon level upgrade by one
public class DefectiveUpgradeGameAction : GameAction
{
    public override void Action(MonoBehaviour actionCaller)
    {
        //get weapon
        List<PlayerMeleeFightComponent.WeaponInfo> listWeapons = new List<PlayerMeleeFightComponent.WeaponInfo>();
        PlayerMeleeFightComponent fightComponent = null;
        if (!((MagicBehavior)PlayerSpawner.GetFirstPlayer()).controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out fightComponent))
        {
            return;
        }
        // Only weapons above level 0 are candidates, so a level never drops below 0 here; the
        // null-conditional checks skip empty additional slots.
        if (fightComponent.CurrentNormalWeapon.level > 0)
        {
            listWeapons.Add(fightComponent.CurrentNormalWeapon);
        }
        if (fightComponent.CurrentAdditionalWeapon1?.level > 0)
        {
            listWeapons.Add(fightComponent.CurrentAdditionalWeapon1);
        }
        if (fightComponent.CurrentAdditionalWeapon2?.level > 0)
        {
            listWeapons.Add(fightComponent.CurrentAdditionalWeapon2);
        }

        //pick on randomly
        if (listWeapons.Count > 0)
        {
            // With int arguments Random.Range excludes the max, so any index from 0 to Count-1 can
            // be picked.
            int random = UnityEngine.Random.Range(0, listWeapons.Count);

            //reduce level
            PlayerMeleeFightComponent.WeaponInfo weaponToTreat = listWeapons[random];
            WeaponUpgradesList.WeaponInfo weaponInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weaponToTreat.weaponFlag);
            // Example: a weapon at level 2 has its level-2 upgrades removed, drops to level 1, and
            // then has its level-1 upgrades applied.
            weaponInfo.RemoveUpgrades(weaponToTreat.level);
            weaponToTreat.level -= 1;
            weaponInfo.ApplyUpgrades(weaponToTreat.level);
        }


    }
}
