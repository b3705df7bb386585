/*
 * Cooldown-hold data with ID 103 for DACooldownHoldAttackBehavior. It adds flags, a list of
 * specific attacks to disable, and charge handles.
 */
using Magic.Helpers;
using System;
using UnityEngine;

public class DACooldownHoldAttackData : CooldownHoldAttackData
{
    public bool isChargeCD;
    
    public bool considerThisCooldownAsAerial;
    
    public bool onSpecificAttack;
    public Attack[] atkList;
    
    public override int uniqueID { get { return 103; } }
    public override Type neededBehavior { get { return typeof(DACooldownHoldAttackBehavior); } }

    /// <summary>
    /// Both handles are registered under DACooldownHoldAttackBehavior; maxCharge defaults to 3 and
    /// cooldownByCharge to 1.
    /// </summary>
    public HandleInt maxCharge = new HandleInt(3, "maxCharge", typeof(DACooldownHoldAttackBehavior));
    public HandleFloat cooldownByCharge = new HandleFloat(1, "cooldownByCharge", typeof(DACooldownHoldAttackBehavior));
}
