/*
 * Damage boost settings whose status instances are RevengeHitStatuBehavior, which stacks when the
 * bearer takes hits.
 */
using UnityEngine;
public class RevengeHitStatuData : ModifyDamageStatuData
{
    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new RevengeHitStatuBehavior(this, caller, manager, specificStartTime);
    }
}
