/*
 * Buyable weapon that either offers a fixed weapon flag or draws one from a random list, then
 * gives it to the first player's melee fight component. TryBuy equips directly when a slot is free
 * or the weapon is in the normal attack category. Otherwise it opens the swap weapon menu and
 * waits for its OnSwapWeapon event. Both paths meet in WeaponTook, which may drop the replaced
 * weapon, detaches from the menu, raises OnWeaponTook and records the equipped weapon.
 */
#define New_System_Display
using System.Collections.Generic;
using Magic;
using Magic.Collision;
using Magic.Gameplay;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using UnityEngine;

public class DAWeaponBuyableItem : DABuyableItem
{
    public enum EWeaponChoiceType
    {
        SELECT,
        RANDOM
    }


    #region Fields & Properties
    public EWeaponChoiceType choiceWeaponType;
    public UniqueFlag weaponFlag;
    public RandomList randomListWeapon;
    public MagicAsset weaponCollectiblePrefab;
    public int weaponLevel;
    /// <summary>
    /// True for SELECT items; the shop UI uses it to choose the weapon comparison panel.
    /// </summary>
    public bool DisplaySpecificWeapon => choiceWeaponType == EWeaponChoiceType.SELECT;
    /// <summary>
    /// Reset and chosen again on each TryBuy; when it stays null, TryBuy does nothing further.
    /// </summary>
    public UniqueFlag SelectedWeapon { get; private set; }
    public WeaponCollectibleBehavior WeaponDropOnGround { get; private set; }

    #endregion

    #region Methods public
    public void TryBuy(UserControllableSimple user)
    {
        SelectedWeapon = null;
        ChooseWeapon();

        if (SelectedWeapon != null)
        {
            if (weaponCollectiblePrefab == null)
            {
                MagicDebug.DebugLogError("No weapon collectible GPE associated in cairn.", this);
            }

            PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out fight);

            // Both additional slots full and a weapon outside the normal attack category means the
            // swap menu takes over, and the result arrives later through WeaponTookCallback.
            if (fight.CurrentAdditional1WeaponFlag != null && fight.CurrentAdditional2WeaponFlag != null && SelectedWeapon.GetCategory != fight.normalAttackCategory)
            {
                var weaponInfo = new PlayerMeleeFightComponent.WeaponInfo();
                weaponInfo.weaponFlag = SelectedWeapon;
                weaponInfo.level = weaponLevel;
                swapWeaponMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("SwapWeaponMenu") as SwapWeaponMenuUI;
                swapWeaponMenu.Setup(fight, weaponInfo);
                swapWeaponMenu.DisplayUI(true);
                swapWeaponMenu.OnSwapWeapon += WeaponTookCallback;
            }
            else
            {
                // On the direct path the weapon and its flag are applied at once, and the result
                // is reported synchronously with fromSwapMenu false.
                var tookWeapon = fight.ChangeWeapon(SelectedWeapon, weaponLevel);
                var weaponInfo = fight.GetWeaponInfo(SelectedWeapon);
                user.controller.AddFlag(SelectedWeapon);
                WeaponTook(tookWeapon, false, weaponInfo, false);
            }
        }

    }

    private void ChooseWeapon()
    {
        if (choiceWeaponType == EWeaponChoiceType.SELECT)
        {
            SelectedWeapon = weaponFlag;
        }
        else if (choiceWeaponType == EWeaponChoiceType.RANDOM)
        {
            List<ObjectAndWeight> listWeapon = new List<ObjectAndWeight>();
            randomListWeapon.GetAssetToSpawn(new MDSRandom().GetSeededRandom(), listWeapon);
            if (listWeapon.Count > 0)
            {
                var i = UnityEngine.Random.Range(0, listWeapon.Count - 1);

                // Only the first drawn entry counts, and only if it wraps a DAWeaponBuyableItem.
                if (listWeapon[0] is BuyableItemAndWeight weaponitem)
                {
                    if (weaponitem.item is DAWeaponBuyableItem weapon)
                    {
                        SelectedWeapon = weapon.weaponFlag;
                    }
                }
            }
        }
    }

    public override bool BuyItem(UserControllableSimple user, bool checkPrice = true, bool justLooted = true)
    {
        // With checkPrice set, an unaffordable purchase returns false before the base purchase
        // runs.
        if (checkPrice && !CanBuyItem(user))
        {
            return false;
        }

        return base.BuyItem(user, checkPrice);
    }

    private void WeaponTook(bool isWeaponTaken, bool isWeaponTrashed, PlayerMeleeFightComponent.WeaponInfo previousWeapon, bool fromSwapMenu)
    {
        // The previous weapon drops only after a swap-menu choice that took the new weapon without
        // trashing the old one, and only when a previous weapon flag exists.
        bool canSpawnWeaponDropOnGround = !isWeaponTrashed && isWeaponTaken && previousWeapon != null && previousWeapon.weaponFlag != null && fromSwapMenu;

        if (canSpawnWeaponDropOnGround)
        {
            SpawnWeaponGPEOnGround(previousWeapon, fight.controller.transform.position);
        }

        // Detaching here keeps the menu from calling this item back on later swaps.
        if (swapWeaponMenu)
        {
            swapWeaponMenu.OnSwapWeapon -= WeaponTookCallback;
            swapWeaponMenu = null;
        }

        OnWeaponTook?.Invoke(isWeaponTaken, isWeaponTrashed, previousWeapon, fromSwapMenu);

        // The equipped weapon is recorded only when the weapon was taken.
        if (isWeaponTaken)
        {
            DeathApPlayerData.Instance.AddEquippedWeapon(SelectedWeapon, 0);
        }
    }

    /// <summary>
    /// Adapts the menu's three-argument event, marking the result as coming from the swap menu.
    /// </summary>
    private void WeaponTookCallback(bool isWeaponTaken, bool isWeaponTrashed, PlayerMeleeFightComponent.WeaponInfo curWeaponInfo)
        => WeaponTook(isWeaponTaken, isWeaponTrashed, curWeaponInfo, true);

    /// <summary>
    /// Pulls a pooled collectible, hands it the weapon info, lifts it 4 units above the position
    /// and activates it once configured; the instance is kept in WeaponDropOnGround.
    /// </summary>
    public void SpawnWeaponGPEOnGround(PlayerMeleeFightComponent.WeaponInfo weaponInfo, Vector3 position)
    {
        (GameObject collectibleObject, PooledObject pooledObject) tuple = PoolManager.Instantiate(weaponCollectiblePrefab);
        WeaponDropOnGround = tuple.collectibleObject.GetComponentInChildren<WeaponCollectibleBehavior>();

        WeaponDropOnGround.SetWeaponToGiveInfo(weaponInfo);

        tuple.collectibleObject.transform.position = position + Vector3.up * 4;

        tuple.collectibleObject.SetActive(true);
    }

    public override GameObject GetVisualPrefabInstance(Transform parent)
    {
        GameObject instance = base.GetVisualPrefabInstance(parent);
        WeaponVisualBehavior flagBeh = instance.GetComponent<WeaponVisualBehavior>();

        if (DisplaySpecificWeapon)
        {
            // The visual shows a specific weapon only for SELECT items.
            flagBeh?.DisplayForWeapon(weaponFlag);
        }

        SingletonNoEdit<ContractorManager>.singleton.RemoveTemporaryWeaponOdds(SelectedWeapon);
        return instance;
    }

    #endregion

    /// <summary>
    /// Raised from WeaponTook with taken, trashed, weapon info and whether the swap menu was used;
    /// DAShopItemTrigger subscribes to it for each purchase.
    /// </summary>
    [HideInInspector]
    public System.Action<bool, bool, PlayerMeleeFightComponent.WeaponInfo, bool> OnWeaponTook;

    /// <summary>
    /// Set by TryBuy and read by WeaponTook to place dropped weapons at the fighter's position.
    /// </summary>
    private PlayerMeleeFightComponent fight;
    private SwapWeaponMenuUI swapWeaponMenu;
}
