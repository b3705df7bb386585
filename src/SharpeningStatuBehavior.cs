/*
 * Damage boost that grows with consecutive outgoing hits and resets when the bearer is hit.
 */
using Magic.Helpers;
using UnityEngine;

public class SharpeningStatuBehavior : ModifyDamageStatuBehavior
{
    public new SharpeningStatuData MyStatuData
    {
        get => base.MyStatuData as SharpeningStatuData;
        set => base.MyStatuData = value;
    }

    public SharpeningStatuBehavior (GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base (data, controller, manager, specificStartTime)
    {
    }

    public override bool NeedToModifyDamage (FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float damageChange, ref float damageRatioChange)
    {
        // Each hit adds its stack first, so the bonus includes it. With a handle value of 10, the
        // third hit in a row gets 3 x 10 = 30 extra damage.
        AddStack(1, MyStatuData.timeBeforeEffectFade, 0);
        OnRefreshable();
        damageChange = NbStacks * MyStatuData.bonusDamageHandle.GetValue(CallerController);
        return true;
    }

    public override void OnStatuReceiveHit (FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
        base.OnStatuReceiveHit (fightComp, receiver, contact, ref finalDamage);
        // Taking a hit clears every stack, so the next outgoing hit starts again at one stack.
        RemoveAllStacks();
    }
}
