/*
 * Captures a recycled weapon and, at construction, looks up its rarity and its recycle reward in
 * the forge settings; the weapon info must be non-null since its flag and level are read.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player recycle a weapon</para>
/// </summary>  
public class RecycleWeaponGameRunEvent : GameRunEvent
{
    public PlayerMeleeFightComponent.WeaponInfo recycledWeaponInfo;

    public int collectibleType;
    public int collectibleNumber;
    public CursesList.CurseDescriptor.CurseRarity rarity;
    public RecycleWeaponGameRunEvent(int value, PlayerMeleeFightComponent.WeaponInfo recycledWeapon) : base(value) {
        recycledWeaponInfo = recycledWeapon;
        // Rarity is resolved first because it is passed, cast to int, into the recycle price
        // lookup below.
        rarity = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(recycledWeapon.weaponFlag).rarity;

        (int bonus, int anima) recyclePriceWeapon = SingletonScriptableObject<ForgeSettings>.Instance.weaponRecyclePrices.GetCurrencyTypeAndPriceForWeapon(recycledWeapon.weaponFlag,recycledWeapon.level, (int)rarity);
        collectibleType = recyclePriceWeapon.bonus;
        collectibleNumber = recyclePriceWeapon.anima;
    }

}
