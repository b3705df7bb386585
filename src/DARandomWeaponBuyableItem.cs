/*
 * A buyable item that draws weapons from a random list on purchase and equips the first drawn
 * weapon on the first player. When both additional weapon slots were already filled, the displaced
 * weapon is dropped as a pooled collectible near the buyer. An unaffordable purchase returns false
 * before any weapon change, and the base BuyItem runs last.
 */
using Debug = UnityEngine.Debug;
using System;
using System.Collections.Generic;
using Magic;
using UnityEngine;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class DARandomWeaponBuyableItem : DABuyableItem
{
    #region Fields & Properties
    public RandomList randomListWeapon;
    public MagicAsset weaponCollectiblePrefab;

    private WeaponCollectibleBehavior gpeSpawnOnGround;

    /// <summary>
    /// Kept between purchases; assigned only when the first drawn entry wraps a
    /// DAWeaponBuyableItem.
    /// </summary>
    private UniqueFlag weaponFlag;
    #endregion
    #region Methods public
    public override bool BuyItem(UserControllableSimple user, bool checkPrice = true, bool justLooted = true)
    {
        if (checkPrice && !CanBuyItem(user))
        {
            return false;
        }

        // The list is filled using a seeded random, and only entry 0 is read.
        List<ObjectAndWeight> listWeapon = new List<ObjectAndWeight>();
        randomListWeapon.GetAssetToSpawn(new MDSRandom().GetSeededRandom(), listWeapon);
        if (listWeapon.Count > 0)
        {
            UnityEngine.Random.Range(0, listWeapon.Count - 1);

            if (listWeapon[0] is BuyableItemAndWeight weaponitem)
            {
                if (weaponitem.item is DAWeaponBuyableItem weapon)
                {
                    weaponFlag = weapon.weaponFlag;
                }
            }
        }


        if (weaponFlag != null)
        {
            if (weaponCollectiblePrefab == null)
            {
                MagicDebug.DebugLogError("No weapon collectible GPE associated in cairn.", this);
            }

            PlayerMeleeFightComponent playerFight = null;
            PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out playerFight);

            // Both slots are copied before ChangeWeapon so the weapons held before the swap can be
            // compared with the new state.
            PlayerMeleeFightComponent.WeaponInfo weaponInfo1 = new PlayerMeleeFightComponent.WeaponInfo(playerFight.CurrentAdditionalWeapon1);
            PlayerMeleeFightComponent.WeaponInfo weaponInfo2 = new PlayerMeleeFightComponent.WeaponInfo(playerFight.CurrentAdditionalWeapon2);

            playerFight.ChangeWeapon(weaponFlag, isSwapping: true);
            PlayerSpawner.GetFirstPlayer().controller.AddFlag(weaponFlag);

            // A weapon is displaced only when both slots were full. If slot 1's flag GUID changed,
            // the old slot 1 weapon drops; otherwise the old slot 2 weapon drops.
            if (weaponInfo1.weaponFlag != null && weaponInfo2.weaponFlag != null)
            {
                PlayerMeleeFightComponent.WeaponInfo weaponInfoToDisplayOnGround;

                // Spawn the one that wasn't previously equipped before overriding.
                if (weaponInfo1.weaponFlag.GetGuid() != playerFight.CurrentAdditionalWeapon1.weaponFlag.GetGuid())
                    weaponInfoToDisplayOnGround = weaponInfo1;
                else
                    weaponInfoToDisplayOnGround = weaponInfo2;

                SpawnWeaponGPEOnGround(weaponInfoToDisplayOnGround, user.transform.position);
            }
        }

        return base.BuyItem(user, checkPrice);
    }

    /// <summary>
    /// Pulls a collectible from the pool and hands it the weapon info. It then places it 4 units
    /// above the given position and activates it only once it is configured.
    /// </summary>
    public void SpawnWeaponGPEOnGround(PlayerMeleeFightComponent.WeaponInfo weaponInfo, Vector3 position)
    {
        (GameObject collectibleObject, PooledObject pooledObject) tuple = PoolManager.Instantiate(weaponCollectiblePrefab);
        gpeSpawnOnGround = tuple.collectibleObject.GetComponentInChildren<WeaponCollectibleBehavior>();

        gpeSpawnOnGround.SetWeaponToGiveInfo(weaponInfo);

        tuple.collectibleObject.transform.position = position + Vector3.up * 4;

        tuple.collectibleObject.SetActive(true);
    }
    #endregion
}
