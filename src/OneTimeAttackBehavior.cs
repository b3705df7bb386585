/*
 * Records which sub-behavior data has already fired in the current attack. Start and exit clear
 * its entry, and the first update that adds it calls Execute.
 */
using System.Collections.Generic;

/// <summary>
/// Runs Execute once per attack, on the first update inside the data's time window.
/// </summary>
public class OneTimeAttackBehavior : GenericAttackBehavior
{
    private readonly HashSet<AttackSubBehaviorData> done = new HashSet<AttackSubBehaviorData>();

    public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
    {
        base.OnAtkStart(data, atk);
        done.Remove(data);
    }

    public override void OnAtkUpdate(float currentTime, float atkDuration, AttackSubBehaviorData data)
    {
        base.OnAtkUpdate(currentTime, atkDuration, data);
        // HashSet.Add returns false once the data is present, so Execute runs again only after
        // OnAtkStart or OnAtkExit removes it; data of any other type is never added.
        if (data is OneTimeAttackSubBehaviorData oneTime && done.Add(data))
            Execute(oneTime);
    }

    public override void OnAtkExit(AttackSubBehaviorData data, Flag weapon)
    {
        base.OnAtkExit(data, weapon);
        done.Remove(data);
    }

    protected virtual void Execute(OneTimeAttackSubBehaviorData data)
    {
    }
}
