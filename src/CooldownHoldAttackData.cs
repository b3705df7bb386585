using System;

/// <summary>
/// How long the fight component waits, once the attack has ended, before attacking again.
/// </summary>
public class CooldownHoldAttackData : AttackSubBehaviorData
{
    public override int uniqueID { get { return 3; } }
    public override Type neededBehavior { get { return typeof(CooldownHoldAttackBehavior); } }

    public HandleFloat cooldownHandle = new HandleFloat(1f, "Cooldown", typeof(CooldownHoldAttackData));
}
