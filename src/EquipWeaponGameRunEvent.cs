using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player has equip a new weapon</para>
/// Either a new combo or a new Scythe   
/// </summary>  
public class EquipWeaponGameRunEvent : GameRunEvent
{
    public PlayerMeleeFightComponent.WeaponInfo lastWeapon;
    public PlayerMeleeFightComponent.WeaponInfo equippedWeapon;

    /// <summary>
    /// The new weapon is the second parameter and the previous one third, reverse of field order.
    /// </summary>
    public EquipWeaponGameRunEvent(int value, PlayerMeleeFightComponent.WeaponInfo weapon,PlayerMeleeFightComponent.WeaponInfo lastWeapon = null) : base(value) 
    {
        equippedWeapon = weapon;
        this.lastWeapon = lastWeapon;
    }
}
