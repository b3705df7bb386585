/*
 * Extends the classic fight component with flag-selected ComplexFightData, state machine
 * transitions and damage modifiers. Two additive and two multiplicative modifiers feed
 * GetDamageWithModificator. PerformAttack resets all four after the base attack, while
 * OnAttackJustBeforeHit resets only the non-Atk pair before the base hit logic runs. Starting an
 * attack moves the state machine to "Attack", and exiting returns it to "Combat" only while
 * "Attack" is still active. The attack-set type is chosen in priority order: air, then heavy, then
 * up, then normal.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ComplexFightComponent : ClassicFightComponent, IFlagable
{
    [Serializable]
    public class Couple : FlagDataCouple<ComplexFightData>
    {

    }
    [Serializable]
    public class CustomFlagToData : FlagToDataList<ComplexFightData, Couple>
    {

    }

    // Data that can change
    //-------------------
    public CustomFlagToData allData = new CustomFlagToData();

    
    public Magic.StateMachine.StateMachine stateMachine;
    public UserControllable userControlled;
    
    public float TemporaryDamageMultiplicator { get; set; } = 1;
    public float TemporaryAdditionalDamage { get; set; } = 0;

    public float TemporaryAtkDamageMultiplicator { get; set; } = 1;
    public float TemporaryAtkAdditionalDamage { get; set; } = 0;
    
    public override void PerformAttack(Attack currentAtk)
    {
        base.PerformAttack(currentAtk);
        // These run after base.PerformAttack, so modifiers and temporary statuses set for an
        // attack are cleared once it has been performed.
        TemporaryAdditionalDamage = 0;
        TemporaryDamageMultiplicator = 1;
        TemporaryStatusApplied.Clear();
        TemporaryAtkAdditionalDamage = 0;
        TemporaryAtkDamageMultiplicator = 1;
        
        if(animContr) { animContr.SetFloat(AnimToHashCode.desiredSpeedX, 0); }
    }
    
    public override void OnAttackJustBeforeHit(DamageReceiver dmgReceiver, FightCollider atkCol) 
    {
        // The non-Atk pair is cleared before the base hit logic, so a value set there applies to
        // the current hit only. The Atk-prefixed pair stays until the next PerformAttack.
        TemporaryAdditionalDamage = 0;
        TemporaryDamageMultiplicator = 1;
        base.OnAttackJustBeforeHit(dmgReceiver, atkCol);
    }
    
    public override void UseAtkSetAndPerformAtk()
    {
        base.UseAtkSetAndPerformAtk();
        
        // Clears any hit trigger still set in the animator once the attack has started.
        if (animContr) animContr.ResetTrigger(AnimToHashCode.hit);
        
        if (stateMachine) { stateMachine.TransitionTo("Attack"); }
    }
    
    public override void DuringAtkFixedUpdate()
    {
        base.DuringAtkFixedUpdate();
    }
    
    public override void OnAtkExit()
    {
        base.OnAtkExit();
        
        // The shoot trigger is reset only when the animator's object is active in the hierarchy
        // and the animator is enabled.
        if (fightAnimator && fightAnimator.gameObject.activeInHierarchy && fightAnimator.isActiveAndEnabled)
        {
            fightAnimator.ResetTrigger(AnimToHashCode.shoot);
        }
        
        if (stateMachine && stateMachine.IsStateActive("Attack")) { stateMachine.TransitionTo("Combat"); }
    }

    /// <summary>
    /// Each special type must exist (GetType gives -1 when it does not), be present in the current
    /// attack-set group and be choosable under the active flags. Air additionally needs the
    /// character off the ground, heavy needs heavy to be true, and up needs the vertical axis above
    /// minYToUpAttack. For example, grounded with heavy false and an axis of 0.9 against 0.85 gives
    /// Up. Normal is returned without any of these checks.
    /// </summary>
    public override int GetCurrentAttackSetType(bool heavy)
    {
        int airAtk = AttackSetTypeList.GetType("Air");
        if (move.GetIsGrounded() == false && airAtk != -1 && allAttackSetGroups.allData.CurrentData.allAttackSetsData.ContainsKey(airAtk) && allAttackSetGroups.allData.CurrentData.allAttackSetsData[airAtk].CanBeChoosed(controller.CurrentActiveFlags))
        {
            return airAtk;
        }
        int heavyAtk = AttackSetTypeList.GetType("Heavy");
        if (heavy && heavyAtk != -1 && allAttackSetGroups.allData.CurrentData.allAttackSetsData.ContainsKey(heavyAtk) && allAttackSetGroups.allData.CurrentData.allAttackSetsData[heavyAtk].CanBeChoosed(controller.CurrentActiveFlags))
        {
            return heavyAtk;
        }
        int upAtk = AttackSetTypeList.GetType("Up");
        if(upAtk != -1 && allAttackSetGroups.allData.CurrentData.allAttackSetsData.ContainsKey(upAtk) && allAttackSetGroups.allData.CurrentData.allAttackSetsData[upAtk].CanBeChoosed(controller.CurrentActiveFlags)) 
        {
            if (userControlled && userControlled.inputHandler.GetAxisInputValue(DA_InputType.Vertical, DisabledType.None) > allData.CurrentData.minYToUpAttack)
            {
                return upAtk;
            }          
        }
        return AttackSetTypeList.GetType("Normal");
    }

    public override int GetNextAtkId(AttackSet set)
    {
        return base.GetNextAtkId(set);
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if (stateMachine == null) { stateMachine = controller.transform.GetComponentInChildren<Magic.StateMachine.StateMachine>(); }
        // move is filled here from the controller's children when unset, because
        // GetCurrentAttackSetType reads it.
        if (move == null) { move = controller.transform.GetComponentInChildren<ControllerMovement>(); }
        if (userControlled == null) { userControlled = controller.transform.GetComponentInChildren<UserControllable>(); }
    }

    public override void SetThisFlags(List<Flag> flags)
    {
        base.SetThisFlags(flags);
        // Refreshing allData keeps CurrentData, and so minYToUpAttack, in line with the active
        // flags.
        allData.RefreshCurrentDataFromFlags(flags);
    }

    public override float GetDamageWithModificator(float currentDamage, DamageReceiver damageReceiver)
    {
        // Additive terms are summed before both multipliers apply: damage 10, additional 2, Atk
        // additional 3, multiplier 1.5 and Atk multiplier 2 give (10 + 2 + 3) * 1.5 * 2 = 45.
        // damageReceiver is not used.
        return (currentDamage + TemporaryAdditionalDamage + TemporaryAtkAdditionalDamage) * TemporaryDamageMultiplicator * TemporaryAtkDamageMultiplicator;
    }
}
