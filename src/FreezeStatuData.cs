/*
 * Configuration for the freeze status. CreateInstance builds a FreezeStatuBehaviour bound to this
 * data, whose flags decide whether gravity and animation are also frozen.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Magic;

public class FreezeStatuData : Statu_GameActionOverTimeData
{
    public bool disableGravity = true;
    [Space]
    public bool isAnimationFrozen;

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new FreezeStatuBehaviour(this, caller, manager, specificStartTime);
    }
}
