/*
 * Settings for the lethal-damage guard: type picks single use, unlimited use or a cooldown. cd is
 * that cooldown in seconds, and CreateInstance builds the behaviour.
 */
using UnityEngine;

public class MasterOfDeathStatuData : GenericStatusData
{
    public MasterOfDeathType type;
    public bool resetPermanentDamage;
    public float cd = 5.0f;

    public enum MasterOfDeathType
    {
        OnlyOnce,
        Always,
        WithCD
    }

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new MasterOfDeathStatuBehavior(this, caller, manager, specificStartTime);
    }
}
