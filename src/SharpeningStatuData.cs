/*
 * Damage boost settings whose status instances are SharpeningStatuBehavior, which stacks on
 * outgoing hits.
 */
using Magic.Helpers;
using Sirenix.OdinInspector;
using UnityEngine;

public class SharpeningStatuData : ModifyDamageStatuData
{
    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new SharpeningStatuBehavior(this, caller, manager, specificStartTime);
    }
}
