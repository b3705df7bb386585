/*
 * Holds tunable player melee combat settings as a GameData asset: default normal and anima weapon
 * flags, master-strike values read through HandleFloat, action lists run when a weapon is trashed
 * or recycled, and which inputs may cancel an attack in progress.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class PlayerMeleeFightData : GameData
{
    public Flag defaultNormalFlag;
    public Flag defaultAnimaFlag;

    /// <summary>
    /// Master-strike values start at 0 and 50, and each HandleFloat carries its own name and owner
    /// type for lookup.
    /// </summary>
    public HandleFloat masterStrikeHandle = new HandleFloat(0f, "MasterStrike",typeof(PlayerMeleeFightData));    
    public HandleFloat masterStrikeBonusDamageHandle = new HandleFloat(50, "MasterStrikeBonusDamage", typeof(PlayerMeleeFightData));

    public List<GameAction> onTrashWeaponActions = new List<GameAction>();

    public List<GameAction> onRecycleWeaponActions = new List<GameAction>();

    public bool jumpInterruptAttack = false;
    public bool dashAttackCanInterruptAttack = false;
    public ClassicFightComponent.CancelType restAttackCancelAttackType = ClassicFightComponent.CancelType.NO;
    public ClassicFightComponent.CancelType animaAttackCancelAttackType = ClassicFightComponent.CancelType.NO;
    public ClassicFightComponent.CancelType dashCancelAttackType = ClassicFightComponent.CancelType.NO;
    /// <summary>
    /// These two have no initializer, so they hold the enum's default zero value until set in data.
    /// </summary>
    public ClassicFightComponent.CancelType jumpCancelAttackType;
    public ClassicFightComponent.CancelType dashAttackCancelAttackType;
}
