/*
 * Speed settings for a timed action-over-time status: the modifier value, and whether it is
 * applied as a multiplier rather than as a flat change.
 */
using Magic.Helpers;
using Sirenix.OdinInspector;
using UnityEngine;

public class SlowStatuData : Statu_GameActionOverTimeData
{
    [Space]
    public float speedModifier;

    public bool useSpeedMultiplierInstead;

    public override GenericStatusBehavior CreateInstance (MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new SlowStatuBehavior(this, caller, manager, specificStartTime); ;
    }
}
