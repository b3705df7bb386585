/*
 * Attack state for an enemy whose attacks are run by a ComplexFightComponent. It links that
 * component and exposes its attack set groups as linked data; its other calls go to the base
 * state, and on exit it ends an attack that is still running.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_EnemyAttack : State
{

    public ComplexFightComponent fightC;

    public override UnityEngine.Object LinkedData
    {
        get
        {
            // Returns null when no fight component is linked or the component has no attack set
            // groups.
            if (fightC && fightC.allAttackSetGroups != null)
            {
                return fightC.allAttackSetGroups;
            }
            else
                return null;
        }
    }

    public override object Clone()
    {
        return new State_EnemyAttack()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            stateMachine = stateMachine,
            tags = new System.Collections.Generic.List<string>(tags),
            fightC = fightC,
        };
    }

    public override void Init()
    {
        base.Init();
    }
    public override void Enter()
    {
        base.Enter();
    }

    public override void UpdateState()
    {
        base.UpdateState();
    }

    public override void FixedUpdateState()
    {
        base.FixedUpdateState();
    }

    public override void Exit()
    {
        base.Exit();

        // Runs after base.Exit. If the state is left while an attack is still in progress,
        // OnAtkExit is called, so the attack is ended even when it had not finished.
        if (fightC.IsInAtk)
            fightC.OnAtkExit();
            
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (fightC == null)
            fightC = stateMachine.controller.transform.root.GetComponentInChildren<ComplexFightComponent>();

    }

    public override void GetTransitionParam(object param)
    {
        base.GetTransitionParam(param);
    }
}
