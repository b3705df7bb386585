/*
 * Caps small hits on the bearer. When a hit's damage minus the bearer's current defense falls
 * between minDamage and maxDamage, the damage is set to minDamage plus that defense. Real hits and
 * simulated hits use the same rule.
 */
using UnityEngine;

public class ToriStatuBehavior : GenericStatusBehavior
{
    public new ToriStatuData MyStatuData
    {
        get => base.MyStatuData as ToriStatuData;
        set => base.MyStatuData = value;
    }

    public ToriStatuBehavior (GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base (data, controller, manager, specificStartTime)
    {
    }

    public override void OnStatuReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
        ExecuteEffect(fightComp, receiver, contact, ref finalDamage, true);
    }

    public override void OnStatuSimulateReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
        ExecuteEffect(fightComp, receiver, contact, ref finalDamage, false);
    }

    public void ExecuteEffect(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage, bool execute)
    {
        var currentDefense = (float)receiver.healthManager.allData.CurrentData.defenseHandle.GetValue(receiver.controller);
        var finalDamageWithDefense = finalDamage - currentDefense;
        if (finalDamageWithDefense <= MyStatuData.maxDamage && finalDamageWithDefense >= MyStatuData.minDamage)
        {
            // With the defaults 1 and 5, damage 7 against defense 3 leaves 4, which is in range,
            // so the damage becomes 1 + 3 = 4. Damage 10 leaves 7, which is out of range, so it
            // stays at 10.
            finalDamage = MyStatuData.minDamage + currentDefense;
        }
    }
}
