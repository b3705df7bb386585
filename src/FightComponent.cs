using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of what attacks for a controller: its attack sets by weapon flag, its fight collider,
/// the animators an attack plays, and the hooks a hit goes through.
/// </summary>
public abstract class FightComponent : MagicBehavior, IFlagable
{
    public ASG_Group allAttackSetGroups;
    public FightCollider fightCol;
    public Animator fightAnimator;
    public ControllerAnimation animContr;
    public ControllerMovement move;
    public UturnHandler uturn;
    /// <summary>
    /// The point that movement attacks follow, when they move along it.
    /// </summary>
    public Transform magicBox;

    /// <summary>
    /// A delegate, not an event, so that subclasses raise it too.
    /// </summary>
    public Action OnAttackStart;
    private Action<DamageReceiver, FightCollider> onAttackHit;

    public virtual bool IsInAtk => false;
    public Flag LastUsedWeapon { get; set; }
    /// <summary>
    /// While true, attacks neither start nor advance.
    /// </summary>
    public bool FreezeAttack { get; set; }

    public AttackSetGroup GetAttackSetGroup(Flag weapon)
    {
        if (allAttackSetGroups == null)
            return null;
        return weapon == null ? allAttackSetGroups.allData.DefaultData : allAttackSetGroups.allData.GetDataDependingOnUniqueFlag(weapon);
    }

    public void RegisterOnAttackHit(Action<DamageReceiver, FightCollider> callback, bool register = true)
    {
        if (register)
            onAttackHit += callback;
        else
            onAttackHit -= callback;
    }

    public virtual void PerformAttackWithWeapon(Flag weapon, bool heavy = false, bool interrupt = false)
    {
        LastUsedWeapon = weapon;
        if (interrupt && IsInAtk)
            TimeoutCurrentAttacks();
        ChooseAndPerformAttack(heavy);
    }

    public abstract void ChooseAndPerformAttack(bool heavy);

    /// <summary>
    /// Ends every running attack now, as if its time were up.
    /// </summary>
    public abstract void TimeoutCurrentAttacks();

    public abstract bool CurrentAttackHasOneOfSubBehavior(params Type[] subBehaviorDataTypes);

    /// <summary>
    /// Called by the fight collider before the damage of a hit is computed.
    /// </summary>
    public virtual void OnAttackJustBeforeHit(DamageReceiver dmgReceiver, FightCollider atkCol)
    {
    }

    /// <summary>
    /// Called by the fight collider once a hit has been dealt.
    /// </summary>
    public virtual void OnAttackHit(DamageReceiver dmgReceiver, FightCollider atkCol)
    {
        onAttackHit?.Invoke(dmgReceiver, atkCol);
    }

    public virtual float GetCurrentDamage(Attack atk)
    {
        return atk != null ? atk.allData.CurrentData.damageHandle.GetValue(controller) : 0f;
    }

    public virtual float GetDamageWithModificator(float currentDamage, DamageReceiver damageReceiver)
    {
        return currentDamage;
    }

    public virtual Vector3 GetCenterOfController()
    {
        return move ? move.GetControllerCenter() : controller.transform.position;
    }

    public virtual Vector3 GetControllerTop()
    {
        return move ? move.GetControllerTop(true) : controller.transform.position;
    }

    public virtual void SetThisFlags(List<Flag> flags)
    {
    }
}
