/*
 * Runs one attack at a time from the per-frame loop. ChooseAndPerformAttack finds a set from
 * LastUsedWeapon's group and the heavy or normal type, and UseAtkSetAndPerformAtk picks the combo
 * step. PerformAttack then sets up the animation, the collider damage, the extra damage actions
 * and the sub-behaviours. OnUpdate advances atkTimer through DuringAtkUpdate until the duration
 * plus AtkDurationOffset has passed, and OnAtkExit then clears the per-attack state and raises the
 * cooldown. currentAttack is the one piece of running state: IsInAtk, the cancel checks and the
 * sub-behaviour queries all read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one attack at a time: it picks an attack set of the current weapon's group, the next
/// attack of that set, runs its sub-behaviours while it lasts, then waits for its cooldown.
/// </summary>
public class ClassicFightComponent : FightComponent, IOnUpdate, IOnFixedUpdate
{
    /// <summary>
    /// What may cut a running attack short; an attack lists the kinds it accepts.
    /// </summary>
    [Flags]
    public enum CancelType
    {
        /// <summary>
        /// Each value is a single bit so the kinds can be combined; ALL is 63, which covers every
        /// kind.
        /// </summary>
        NO = 0,
        DASH = 1,
        JUMP = 2,
        DOWNJUMP = 4,
        ATTACK = 8,
        ANIMA = 16,
        HIT = 32,
        ALL = DASH | JUMP | DOWNJUMP | ATTACK | ANIMA | HIT
    }

    /// <summary>
    /// The status feedbacks of the hit being dealt, for its display.
    /// </summary>
    public List<int> TemporaryStatusApplied { get; } = new List<int>();
    public OnReceiveDamageActionGroup OverrideOnApplyDamageGroup { get; set; }
    public OnReceiveDamageActionGroup AdditionnalOnApplyDamageGroup { get; set; }
    public OnReceiveDamageActionGroup AdditionnalOnKillGroup { get; set; }
    public List<GameAction> AdditionnalOnApplyDamageActions { get; } = new List<GameAction>();

    /// <summary>
    /// Added to the running attack's duration; reset when an attack starts.
    /// </summary>
    public float AtkDurationOffset { get; set; }
    /// <summary>
    /// Seconds before another attack may start.
    /// </summary>
    public float CoodownBeforeNextAttack { get; set; }
    public virtual bool CanBePooled => true;
    public override bool IsInAtk => currentAttack != null;

    protected Attack currentAttack;
    protected AttackSet currentAtkSet;
    protected float atkTimer;
    /// <summary>
    /// Stores the combo position of each attack set; it persists across attacks for the life of
    /// this component.
    /// </summary>
    private readonly Dictionary<AttackSet, int> nextAtkIds = new Dictionary<AttackSet, int>();
    /// <summary>
    /// Caches sub-behaviour components by type; an entry stored as null is looked up again on the
    /// next request.
    /// </summary>
    private readonly Dictionary<Type, GenericAttackBehavior> behaviors = new Dictionary<Type, GenericAttackBehavior>();

    public override void ChooseAndPerformAttack(bool heavy)
    {
        // The request is refused while attacks are frozen, running or cooling down, and it is not
        // queued.
        if (FreezeAttack || IsInAtk || CoodownBeforeNextAttack > 0)
            return;
        // currentAtkSet is assigned even when the lookup fails, which leaves it null.
        currentAtkSet = GetAttackSetOfType(GetAttackSetGroup(LastUsedWeapon), GetCurrentAttackSetType(heavy));
        if (currentAtkSet == null)
            return;
        UseAtkSetAndPerformAtk();
    }

    public virtual void UseAtkSetAndPerformAtk()
    {
        if (currentAtkSet == null || currentAtkSet.allAttacks == null || currentAtkSet.allAttacks.Length == 0)
            return;
        int atkId = GetNextAtkId(currentAtkSet);
        // An id outside the array falls back to the first attack.
        Attack atk = currentAtkSet.allAttacks[atkId >= 0 && atkId < currentAtkSet.allAttacks.Length ? atkId : 0];
        if (atk == null)
            return;
        atk.ChooseMe();
        PerformAttack(atk);
    }

    public virtual void PerformAttack(Attack currentAtk)
    {
        currentAttack = currentAtk;
        // The timer and the offset reset here, so an offset set during the previous attack does
        // not carry over.
        atkTimer = 0;
        AtkDurationOffset = 0;
        Attack.AttackData data = currentAtk.allData.CurrentData;

        if (data.playAttackAnimation)
        {
            if (fightAnimator && !string.IsNullOrEmpty(data.colsAnimationStateName))
                fightAnimator.Play(data.colsAnimationStateName);
            if (animContr)
            {
                for (int i = 0; data.visualAnimationAnimatorParam != null && i < data.visualAnimationAnimatorParam.Length; i++)
                    data.visualAnimationAnimatorParam[i].ChangeParameter(animContr);
                if (!string.IsNullOrEmpty(data.visualAnimationStateName))
                    animContr.PlayAnim(data.visualAnimationStateName, data.visualAnimationLayerIndex);
            }
        }

        if (fightCol)
        {
            fightCol.WeaponUsedFlag = LastUsedWeapon;
            // Damage is read from the handle once, when the attack starts, and the collider keeps
            // it for the whole attack.
            fightCol.CurrentDamage = data.damageHandle.GetValue(controller);
            fightCol.ResetToCheckCD();
        }
        OverrideOnApplyDamageGroup = data.overrideOnApplyDamageGroup ? data.overrideApplyDGroup : null;
        AdditionnalOnApplyDamageGroup = data.actionsToAdd;
        AdditionnalOnKillGroup = data.actionOnKillToAdd;
        AdditionnalOnApplyDamageActions.Clear();
        if (data.singleActionsToAdd != null)
            AdditionnalOnApplyDamageActions.AddRange(data.singleActionsToAdd);

        // Runs after AtkDurationOffset is zeroed, so the no-flip time equals the bare duration.
        NoFlipDuringDuration(currentAtk);

        foreach (AttackSubBehaviorData subData in UsableSubBehaviors(currentAtk))
        {
            GenericAttackBehavior behavior = GetBehaviorDependingOnAttackData(subData);
            if (behavior == null)
                continue;
            // Decided once at the start: only behaviours that could perform then receive updates
            // and the exit call.
            behavior.UsedDuringAttack = behavior.CanPerform(subData);
            if (behavior.UsedDuringAttack)
                behavior.OnAtkStart(subData, currentAtk);
        }
        // The window (-1, 0] fires the actions at offset 0 on the attack's first step, before any
        // update.
        RunTimedActions(data, -1f, 0f);
        OnAttackStart?.Invoke();
    }

    public virtual void OnUpdate()
    {
        // The cooldown keeps ticking even while attacks are frozen; it may drop below zero, and
        // the checks only test for > 0.
        if (CoodownBeforeNextAttack > 0)
            CoodownBeforeNextAttack -= Time.deltaTime;
        if (FreezeAttack)
            return;
        UpdatePlayerAtkInput();
        if (IsInAtk)
            DuringAtkUpdate();
    }

    public virtual void OnFixedUpdate()
    {
        if (!FreezeAttack && IsInAtk)
            DuringAtkFixedUpdate();
    }

    /// <summary>
    /// Reads the player's attack input; true when it started an attack.
    /// </summary>
    public virtual bool UpdatePlayerAtkInput()
    {
        return false;
    }

    public virtual void DuringAtkUpdate()
    {
        Attack atk = currentAttack;
        Attack.AttackData data = atk.allData.CurrentData;
        float duration = data.Duration(controller);
        // previous and atkTimer bound this frame's window, so each timed action fires once: with
        // the timer moving 0.016 then 0.033, an action at 0.02 fires on the second frame only.
        float previous = atkTimer;
        atkTimer += Time.deltaTime;
        foreach (AttackSubBehaviorData subData in UsableSubBehaviors(atk))
        {
            GenericAttackBehavior behavior = GetBehaviorDependingOnAttackData(subData);
            if (behavior == null || !behavior.UsedDuringAttack)
                continue;
            if (behavior.ShouldBeExecutedAtTime(subData, atkTimer))
                behavior.OnAtkUpdate(atkTimer, duration, subData);
            else
                behavior.OnAtkUpdateOutTiming(atkTimer, duration, subData);
        }
        RunTimedActions(data, previous, atkTimer);
        // The check is tied to the same attack, because a behaviour or timed action run this frame
        // may already have ended or replaced it.
        if (currentAttack == atk && atkTimer > duration + AtkDurationOffset)
            OnAtkExit();
    }

    public virtual void DuringAtkFixedUpdate()
    {
        Attack atk = currentAttack;
        // The fixed step reads atkTimer but never advances it; only OnUpdate moves the timer.
        float duration = atk.allData.CurrentData.Duration(controller);
        foreach (AttackSubBehaviorData subData in UsableSubBehaviors(atk))
        {
            GenericAttackBehavior behavior = GetBehaviorDependingOnAttackData(subData);
            if (behavior == null || !behavior.UsedDuringAttack)
                continue;
            if (behavior.ShouldBeExecutedAtTime(subData, atkTimer))
                behavior.OnAtkFixedUpdate(atkTimer, duration, subData);
            else
                behavior.OnAtkFixedUpdateOutTiming(atkTimer, duration, subData);
        }
    }

    /// <summary>
    /// Ends the running attack: its sub-behaviours exit and its cooldown starts.
    /// </summary>
    public virtual void OnAtkExit()
    {
        Attack atk = currentAttack;
        if (atk == null)
            return;
        // Cleared before the exit calls, so IsInAtk is already false while the sub-behaviours run
        // their exit.
        currentAttack = null;
        foreach (AttackSubBehaviorData subData in UsableSubBehaviors(atk))
        {
            GenericAttackBehavior behavior = GetBehaviorDependingOnAttackData(subData);
            if (behavior != null && behavior.UsedDuringAttack)
                behavior.OnAtkExit(subData, LastUsedWeapon);
        }
        // Max keeps a longer cooldown already in place: with 0.3 remaining and an attack cooldown
        // of 0.2, the result stays 0.3.
        CoodownBeforeNextAttack = Mathf.Max(CoodownBeforeNextAttack, atk.allData.CurrentData.cooldown);
        OverrideOnApplyDamageGroup = null;
        AdditionnalOnApplyDamageGroup = null;
        AdditionnalOnKillGroup = null;
        AdditionnalOnApplyDamageActions.Clear();
        AttackColliderOff();
    }

    public virtual void StopThisAtk(Attack atk)
    {
        if (atk != null && atk == currentAttack)
            OnAtkExit();
    }

    public override void TimeoutCurrentAttacks()
    {
        if (currentAttack != null)
            OnAtkExit();
    }

    public override bool CurrentAttackHasOneOfSubBehavior(params Type[] subBehaviorDataTypes)
    {
        if (currentAttack == null)
            return false;
        foreach (AttackSubBehaviorData subData in UsableSubBehaviors(currentAttack))
        {
            if (Array.IndexOf(subBehaviorDataTypes, subData.GetType()) >= 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// NO never cancels; otherwise the running attack must accept this kind of cancel.
    /// </summary>
    public bool CanCancelAttack(CancelType type)
    {
        if (type == CancelType.NO)
            return false;
        // With no attack running, any kind of cancel except NO is allowed.
        if (currentAttack == null)
            return true;
        // Example: cancelableBy DASH|JUMP is 3, and a HIT cancel (32) gives 3 & 32 = 0, so the
        // attack cannot be cancelled by a hit.
        return (currentAttack.allData.CurrentData.cancelableBy & type) != 0;
    }

    /// <summary>
    /// Turns the attack colliders off; the next attack's animation turns them on again.
    /// </summary>
    public void AttackColliderOff()
    {
        if (fightCol == null)
            return;
        for (int i = 0; i < fightCol.atkCols.Count; i++)
        {
            if (fightCol.atkCols[i])
                fightCol.atkCols[i].gameObject.SetActive(false);
        }
    }

    public virtual int GetCurrentAttackSetType(bool heavy)
    {
        // An unknown type name gives -1, so heavy falls back to Normal when the list has no Heavy
        // type.
        int heavyType = AttackSetTypeList.GetType("Heavy");
        return heavy && heavyType != -1 ? heavyType : AttackSetTypeList.GetType("Normal");
    }

    /// <summary>
    /// The attacks of a set play in turn, as a combo.
    /// </summary>
    public virtual int GetNextAtkId(AttackSet set)
    {
        // A set seen for the first time starts at 0; for a set of three attacks, successive calls
        // return 0, 1, 2, 0.
        nextAtkIds.TryGetValue(set, out int id);
        if (set.allAttacks.Length > 0)
            nextAtkIds[set] = (id + 1) % set.allAttacks.Length;
        return id;
    }

    public virtual void NoFlipDuringDuration(Attack atk)
    {
        if (uturn)
            uturn.NoCanFlipTime = atk.allData.CurrentData.Duration(controller) + AtkDurationOffset;
    }

    public AttackSet GetAttackSetOfType(AttackSetGroup group, int type)
    {
        if (group == null || group.allAttackSetsData == null)
            return null;
        group.allAttackSetsData.TryGetValue(type, out AttackSet set);
        return set;
    }

    /// <summary>
    /// The behaviour of the controller that plays subData, of the type subData names.
    /// </summary>
    public GenericAttackBehavior GetBehaviorDependingOnAttackData(AttackSubBehaviorData subData)
    {
        Type needed = subData.neededBehavior;
        if (needed == null)
            return null;
        if (!behaviors.TryGetValue(needed, out GenericAttackBehavior behavior) || behavior == null)
        {
            // The search covers the controller's own object and its children, once per type, and
            // its result is cached even when it is null.
            behavior = controller.GetComponentInChildren(needed) as GenericAttackBehavior;
            behaviors[needed] = behavior;
        }
        return behavior;
    }

    private IEnumerable<AttackSubBehaviorData> UsableSubBehaviors(Attack atk)
    {
        AttackSubBehaviorData[] all = atk.allData.CurrentData.allPossibleSubBehaviorData;
        for (int i = 0; all != null && i < all.Length; i++)
        {
            // Filtered on each call against the controller's current flags, so a flag change
            // during an attack changes which sub-behaviours get updates and the exit call.
            if (all[i] && all[i].CanBeChoosed(controller.CurrentActiveFlags))
                yield return all[i];
        }
    }

    /// <summary>
    /// The attacker's statuses act on the hit here, before its damage is computed.
    /// </summary>
    public override void OnAttackJustBeforeHit(DamageReceiver dmgReceiver, FightCollider atkCol)
    {
        base.OnAttackJustBeforeHit(dmgReceiver, atkCol);
        StatusBehavior status = null;
        if (controller.TryGetSpecificBehavior(out status))
            status.OnHit(this, dmgReceiver, default, atkCol);
    }

    /// <summary>
    /// Runs the attack's game actions whose time offset lies in (from, to].
    /// </summary>
    private void RunTimedActions(Attack.AttackData data, float from, float to)
    {
        for (int i = 0; data.allGameActions != null && i < data.allGameActions.Length; i++)
        {
            Attack.TimedGameAction timed = data.allGameActions[i];
            // Example: with from 0.1 and to 0.2, an action at 0.2 fires now, while one at 0.1
            // fired on the previous call.
            if (timed != null && timed.assetReference != null && timed.timeOffset > from && timed.timeOffset <= to)
                timed.assetReference.Action(this);
        }
    }

    public override void SetThisFlags(List<Flag> flags)
    {
        base.SetThisFlags(flags);
        if (allAttackSetGroups == null)
            return;
        // Flags are tried in list order, and the first one with a matching group couple becomes
        // LastUsedWeapon; when none matches, LastUsedWeapon keeps its value.
        foreach (Flag flag in flags)
        {
            foreach (ASG_Group.Couple couple in allAttackSetGroups.allData.flagToDataCouples)
            {
                if (couple != null && couple.flag == flag)
                {
                    LastUsedWeapon = flag;
                    return;
                }
            }
        }
    }
}
