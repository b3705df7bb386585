/*
 * Status that modifies damage for a short time around a dash. The data extends the modify-damage
 * data with a flag that chooses whether timing starts when the dash begins or when it ends. When
 * it is built, the behaviour subscribes to the owner's dash handler. Each matching dash event adds
 * one stack lasting timeBeforeEffectFade. The subscription is removed when the status ends.
 */
using MDS.MagicVariable;
using Magic;
using UnityEngine;
using UnityEngine.Events;

public class DashHitStatuData : ModifyDamageStatuData
{

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new DashHitStatuBehavior(this, caller, manager, specificStartTime);
    }

    public bool startTimerAtStartDash = true;
}

public class DashHitStatuBehavior : ModifyDamageStatuBehavior
{
    private ClassicDashHandler dashHandler;

    public DashHitStatuData MyStatuData
    {
        get { return base.MyStatuData as DashHitStatuData; }
        set { base.MyStatuData = value; }
    }

    public DashHitStatuBehavior(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
        : base(data, controller, manager, specificStartTime)
    {
        if (manager.controller.TryGetSpecificBehavior<ClassicDashHandler>(out dashHandler))
        {
            dashHandler.RegisterOnDashEvent(OnDashEvent);
        }
    }
    /// <summary>
    /// Always true, so the damage change applies whenever the inherited logic asks.
    /// </summary>
    public override bool NeedToModifyDamage(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float damageChange, ref float damageRatioChange)
    {
        return true;
    }

    public override void OnStatuEnd()
    {
        base.OnStatuEnd();

        if (dashHandler != null)
        {
            // The false argument removes the subscription made in the constructor.
            dashHandler.RegisterOnDashEvent(OnDashEvent, false);
        }
    }

    /// <summary>
    /// Exactly one of the two dash phases adds a stack. With startTimerAtStartDash true, only the
    /// dash start does; with it false, only the dash end does.
    /// </summary>
    private void OnDashEvent(bool beginDash)
    {
        if(MyStatuData.startTimerAtStartDash && beginDash)
        {
            AddStack(1, MyStatuData.timeBeforeEffectFade);
        }
        else if (!MyStatuData.startTimerAtStartDash && !beginDash)
        {
            AddStack(1, MyStatuData.timeBeforeEffectFade);
        }
    }
}
