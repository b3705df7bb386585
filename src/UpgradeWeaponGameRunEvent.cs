/*
 * Records an upgraded weapon and whether it has reached max level according to the forge's current
 * upgrade list.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player upgrade a weapon</para>
/// </summary>  
public class UpgradeWeaponGameRunEvent : GameRunEvent
{
    public PlayerMeleeFightComponent.WeaponInfo upgradedWeaponInfo;
    public bool isMaxLevel;
    public UpgradeWeaponGameRunEvent(int value, PlayerMeleeFightComponent.WeaponInfo weaponInfo) : base(value) 
    {
        upgradedWeaponInfo = weaponInfo;
        // A null weapon info skips the lookup and leaves isMaxLevel false.
        isMaxLevel = weaponInfo != null && SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel(weaponInfo);
    }
}
