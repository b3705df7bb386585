using System;
using System.Collections.Generic;
using UnityEngine;
using Magic.Helpers;

/// <summary>
/// Where a controller is hit. A hit goes through the invincibility, the damage modifiers and the
/// receiver's statuses, lowers the health, then runs the attacker's on-damage and on-kill actions;
/// an enemy's kill is sent to the run.
/// </summary>
public class DamageReceiver : MagicBehavior
{
    /// <summary>
    /// Bits of the damage type a hit carries.
    /// </summary>
    public static class StatusType
    {
        public const int None = 0;
        public const int Normal = 1;
        public const int Fall = 2;
        public const int Environment = 4;
        public const int Critical = 8;
        public const int Backstab = 16;
        public const int Status = 32;
    }

    [Serializable]
    public class Couple : FlagDataCouple<OnReceiveDamageActionGroup>
    {
    }

    [Serializable]
    public class CustomFlagToData : FlagToDataList<OnReceiveDamageActionGroup, Couple>
    {
    }

    public ClassicHealthManager healthManager;
    public ControllerMovement move;
    public EjectionManager ejectionManager;
    /// <summary>
    /// The ejection a hit gives it while alive, its direction's x turned away from the attacker;
    /// none when null.
    /// </summary>
    public EjectionData ejectionOnHit;
    /// <summary>
    /// Run with the receiver and the attacker when a hit kills.
    /// </summary>
    public CustomFlagToData allToDoOnDeath = new CustomFlagToData();

    public Action<FightCollider> OnReceiveHit;

    public FightCollider lastFightCollider { get; private set; }
    public int LastDamageType { get; private set; }
    /// <summary>
    /// While set, Blocked is true: hits are parried.
    /// </summary>
    public bool IsBlocking { get; set; }

    private readonly List<object> invincibleSources = new List<object>();
    private readonly List<float> damageModifiers = new List<float>();

    public bool IsInvincible => invincibleSources.Count > 0;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (controller == null)
            return;
        if (healthManager == null)
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        if (move == null)
            move = controller.GetComponentInChildren<ControllerMovement>();
        if (ejectionManager == null)
            ejectionManager = controller.GetComponentInChildren<EjectionManager>();
    }

    /// <summary>
    /// Makes the receiver invincible until the source is removed, or for duration seconds after
    /// delay when duration is above zero.
    /// </summary>
    public void AddInvincibleSource(object source, bool unique = false, bool keepHitReaction = false, float duration = 0f, float delay = 0f)
    {
        if (unique && invincibleSources.Contains(source))
            return;
        if (delay > 0)
        {
            MagicUtility.RunAfter(() => AddInvincibleSource(source, unique, keepHitReaction, duration), delay);
            return;
        }
        invincibleSources.Add(source);
        if (duration > 0)
            MagicUtility.RunAfter(() => RemoveInvincibleSource(source), duration);
    }

    /// <summary>
    /// Removes one entry of source, or all the entries of source's type (a door clears what its
    /// partner door added).
    /// </summary>
    public void RemoveInvincibleSource(object source, bool all = false)
    {
        if (all)
            invincibleSources.RemoveAll(entry => entry.GetType() == source.GetType());
        else
            invincibleSources.Remove(source);
    }

    /// <summary>
    /// Multiplies the damage of every hit by ratio until removed (0 makes the receiver unhurt).
    /// </summary>
    public void AddDamageModifier(float ratio)
    {
        damageModifiers.Add(ratio);
    }

    public void RemoveDamageModifier(float ratio)
    {
        damageModifiers.Remove(ratio);
    }

    public bool Blocked()
    {
        return IsBlocking && isActiveAndEnabled;
    }

    /// <summary>
    /// Whether src may hurt this receiver: not its own controller's, a target type of data, and
    /// the receiver alive and not invincible.
    /// </summary>
    public bool CanApplyDamage(FightCollider src, FightColliderData data)
    {
        if (!isActiveAndEnabled || IsInvincible)
            return false;
        if (healthManager != null && healthManager.IsDead)
            return false;
        if (src != null && src.controller != null && src.controller == controller)
            return false;
        if (data != null && data.targetControllerTypes.Count > 0 && (controller == null || !data.targetControllerTypes.Contains(controller.controllerType)))
            return false;
        return true;
    }

    /// <summary>
    /// Applies a hit of damage from src. With checkCanApplyDamage the hit is dropped when
    /// CanApplyDamage refuses it or the receiver blocks; ignoreArmor skips the defense.
    /// </summary>
    public void OnTouch(FightCollider src, float damage, ContactPoint2D contact, FightComponent offensive, FightColliderData data, bool checkCanApplyDamage = false, bool ignoreArmor = false)
    {
        if (checkCanApplyDamage && (!CanApplyDamage(src, data) || Blocked()))
            return;
        if (IsInvincible || (healthManager != null && healthManager.IsDead))
            return;
        lastFightCollider = src;
        LastDamageType = src != null ? src.CurrentDamageType : StatusType.None;
        foreach (float ratio in damageModifiers)
            damage *= ratio;

        StatusBehavior status = null;
        if (controller != null && controller.TryGetSpecificBehavior(out status))
            status.OnReceiveHit(offensive, this, contact, ref damage);

        if (healthManager != null)
            healthManager.ApplyDamage(Mathf.Max(0f, damage), ignoreArmor, offensive);
        if (ejectionOnHit != null && ejectionManager != null && offensive != null && !(healthManager != null && healthManager.IsDead))
        {
            float side = Mathf.Sign(transform.position.x - offensive.transform.position.x);
            ejectionManager.basicEjection(new Vector2(ejectionOnHit.ejectionDirection.x * side, ejectionOnHit.ejectionDirection.y), ejectionOnHit.ejectionForce,
                ejectionOnHit.ejectionTime, ejectionOnHit.ejectionCurve, ejectionOnHit.ejectionFreeze, ejectionOnHit.ejectionPriority);
        }
        OnReceiveHit?.Invoke(src);

        MonoBehaviour giver = offensive != null ? offensive : (MonoBehaviour)src;
        if (offensive is ClassicFightComponent fight)
        {
            if (fight.OverrideOnApplyDamageGroup != null)
                fight.OverrideOnApplyDamageGroup.Execute(this, giver);
            else
                fight.AdditionnalOnApplyDamageGroup?.Execute(this, giver);
            fight.AdditionnalOnApplyDamageActions.Execute(this, giver);
        }
        if (healthManager != null && healthManager.IsDead)
        {
            if (offensive is ClassicFightComponent killer)
                killer.AdditionnalOnKillGroup?.Execute(this, giver);
            allToDoOnDeath.CurrentData?.Execute(this, giver);
            if (controller != null && controller.controllerType == "Enemy")
            {
                MagicCustomController killedBy = offensive != null ? offensive.controller : null;
                Magic.Gameplay.GameRunEvents.GameRunManager.singleton?.SendGameRunEvent(new Magic.Gameplay.GameRunEvents.EnemyKilledGameRunEvent(1, controller.controllerType, controller.controllerTags, controller,
                    killedBy != null ? killedBy.controllerType : null, killedBy != null ? killedBy.controllerTags : null, killedBy));
            }
        }
    }
}
