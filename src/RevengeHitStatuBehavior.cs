/*
 * Damage boost that gains one stack each time its bearer is hit, with each stack fading after
 * timeBeforeEffectFade. While any stack remains, every outgoing hit gets the flat bonus.
 */
using Magic.Helpers;
using UnityEngine;

public class RevengeHitStatuBehavior : ModifyDamageStatuBehavior
{
    public new RevengeHitStatuData MyStatuData
    {
        get => base.MyStatuData as RevengeHitStatuData;
        set => base.MyStatuData = value;
    }

    public RevengeHitStatuBehavior (GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base (data, controller, manager, specificStartTime)
    {
    }

    public override bool NeedToModifyDamage (FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float damageChange, ref float damageRatioChange)
    {
        // This always returns true, so the only gate left is the base class's check that NbStacks
        // is above zero.
        return true;
    }

    public override void OnStatuReceiveHit (FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
        base.OnStatuReceiveHit (fightComp, receiver, contact, ref finalDamage);
        AddStack(1, MyStatuData.timeBeforeEffectFade, 0);
    }
}
