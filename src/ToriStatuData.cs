/*
 * Damage window for the Tori status, from 1 to 5 after defense by default; its instances are
 * ToriStatuBehavior.
 */
using UnityEngine;

public class ToriStatuData : GenericStatusData
{
    public override GenericStatusBehavior CreateInstance (MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new ToriStatuBehavior(this, caller, manager, specificStartTime);
    }

    public float maxDamage = 5;
    public float minDamage = 1;
}
