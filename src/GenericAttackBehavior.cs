using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays an attack's sub-behaviour data: the fight component calls it when the attack starts,
/// each frame of the attack (inside or outside the data's time window) and when it ends.
/// </summary>
public class GenericAttackBehavior : MagicBehavior
{
    /// <summary>
    /// Set when the attack starts: whether this behaviour takes part in it.
    /// </summary>
    public bool UsedDuringAttack { get; set; }

    public virtual bool CanPerform(AttackSubBehaviorData data)
    {
        return isActiveAndEnabled;
    }

    public virtual bool ShouldBeExecutedAtTime(AttackSubBehaviorData data, float timeSinceAttackStart)
    {
        return timeSinceAttackStart >= data.startTime && (data.endTime < 0 || timeSinceAttackStart <= data.endTime);
    }

    public virtual void OnAtkStart(AttackSubBehaviorData data, Attack atk)
    {
    }

    public virtual void OnAtkUpdate(float currentTime, float atkDuration, AttackSubBehaviorData data)
    {
    }

    public virtual void OnAtkUpdateOutTiming(float currentTime, float atkDuration, AttackSubBehaviorData data)
    {
    }

    public virtual void OnAtkFixedUpdate(float currentTime, float atkDuration, AttackSubBehaviorData data)
    {
    }

    public virtual void OnAtkFixedUpdateOutTiming(float currentTime, float atkDuration, AttackSubBehaviorData data)
    {
    }

    public virtual void OnAtkExit(AttackSubBehaviorData data, Flag weapon)
    {
        UsedDuringAttack = false;
    }
}
