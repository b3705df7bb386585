/*
 * Settings for the immobility status: a delay, a per-axis speed limit, and the actions run on
 * becoming still and on moving again. CreateInstance passes them to the behaviour.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;



public class LaunchActionWhenImmobileStatusData : Statu_GameActionOverTimeData
{
    public float timeBeforeImmobile;
    public float movingSpeedvalue;
    public GameAction[] onImmobile;
    public GameAction[] onMove;

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new LaunchActionWhenImmobileStatusBehaviour(this, caller, manager, specificStartTime);
    }
}
