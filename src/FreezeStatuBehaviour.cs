/*
 * Freezes a controller while the status runs, then undoes every change on end or on the owner's
 * death. On start it locks the state machine, moving it to Freeze unless an Attack is active, and
 * disables attack colliders, gravity, the current attack, animation and sound. The constructor
 * fetches each component once, and each step checks its own component, doing nothing if it is
 * missing. Collider states saved at start are only read back by RemoveFreeze, so the freeze must
 * start before it is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using Magic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;


/// <summary>
/// Functional script used to manage the freeze statu
/// </summary>
public class FreezeStatuBehaviour : Statu_GameActionOverTimeBehavior
{
    /// <summary>
    /// Casts the base data with as, so this yields null when the stored data is not a
    /// FreezeStatuData.
    /// </summary>
    public new FreezeStatuData MyStatuData
    {
        get { return base.MyStatuData as FreezeStatuData; }
        set { base.MyStatuData = value; }
    }

    // Private references & variables
    private List<bool> formerFightColState = new();
    private Magic.StateMachine.StateMachine statemachine;
    private ControllerAnimation anim;
    private ClassicHealthManager healthManager;
    private DAStunHandler stun;
    private ControllerAudioEventHandler audioEventHandler;
    private GenericGravityHandler gravityHandler;
    private ComplexFightComponent fightComp;
    /// <summary>
    /// Whether the fight collider's GameObject was active at start; only an active one is switched
    /// back on during restore.
    /// </summary>
    private bool fightColFormerState;

    public FreezeStatuBehaviour(GenericStatusData data, MagicCustomController controller, 
                              StatusBehavior manager, float specificStartTime = 0.0f) : 
        base(data, controller, manager, specificStartTime)
    {
        // Each lookup leaves its field null when the controller lacks that behaviour.
        manager.controller.TryGetSpecificBehavior(out statemachine);
        manager.controller.TryGetSpecificBehavior(out anim);
        manager.controller.TryGetSpecificBehavior(out healthManager);
        manager.controller.TryGetSpecificBehavior(out stun);
        manager.controller.TryGetSpecificBehavior(out audioEventHandler);
        manager.controller.TryGetSpecificBehavior(out gravityHandler);
        manager.controller.TryGetSpecificBehavior(out fightComp);
    }

    public override void OnStatuStart()
    {
        base.OnStatuStart();
        
        // A dead owner gets no freeze at all, though the base start has already run.
        if (healthManager != null && healthManager.IsDead)
            return;

        if (statemachine != null)
        {
            if (!statemachine.IsStateActive("Attack")) // Don't transition to Freeze if we're attacking.
                statemachine.TransitionTo("Freeze");
            
            // The lock is applied even when an active Attack kept the controller out of Freeze.
            statemachine.GlobalCanChangeState = false;
        }

        RegisterOrRestoreCollidersStates(true);
        EnableGravity(false);
        FreezeCurrentAttack(true);
        FrozeAnim(true);
        PauseSound(true);
    }

    public override void OnStatuEnd()
    {
        base.OnStatuEnd();

        RemoveFreeze();
    }

    // A call to stun like OnDeathActions will end the statu
    private void RemoveFreeze()
    {
        // The lock is lifted before QuitFreezeState requests the exit transition.
        if (statemachine != null)
            statemachine.GlobalCanChangeState = true;
        
        QuitFreezeState();
        RegisterOrRestoreCollidersStates(false);
        EnableGravity(true);
        FreezeCurrentAttack(false);
        FrozeAnim(false);
        PauseSound(false);
    }

    public override void OnDeathActions(StatusBehavior bhv)
    {
        base.OnDeathActions(bhv);
        
        RemoveFreeze();
    }

    /// <summary>
    /// With register true it saves the activeSelf of the fight collider and each attack collider,
    /// then turns the attack colliders off. With false it reactivates the fight collider if it was
    /// active and restores each attack collider by index. Example: atkCols [A active, null, B
    /// inactive] saves [true, false, false], and restore re-enables only A.
    /// </summary>
    private void RegisterOrRestoreCollidersStates(bool register)
    {
        if (fightComp == null || fightComp.fightCol == null)
            return;
        
        // Reset values if needed
        if (register)
        {
            formerFightColState.Clear();
            fightColFormerState = fightComp.fightCol.gameObject.activeSelf;
        }
        else if (fightColFormerState)
            fightComp.fightCol.gameObject.SetActive(true);

        // Restore skips any index past the saved list, so a restore that had no register before it
        // leaves the attack colliders as they are.
        for(int i = 0; i < fightComp.fightCol.atkCols.Count; i++)
        {
            Collider2D atkCol = fightComp.fightCol.atkCols[i];

            // A false placeholder keeps saved indices aligned with atkCols.
            if (atkCol == null) // Nothing to read or change.
            {
                if (register)
                    formerFightColState.Add(false);
                continue;
            }
            
            // Register the current state
            if (register)
            {
                formerFightColState.Add(atkCol.gameObject.activeSelf);
                atkCol.gameObject.SetActive(false);
            }
            else if (i < formerFightColState.Count)
                atkCol.gameObject.SetActive(formerFightColState[i]);
        }
    }

    private void EnableGravity(bool enable)
    {
        if (MyStatuData.disableGravity && gravityHandler != null)
            gravityHandler.ShouldApplyGravity = enable;
    }

    /// <summary>
    /// A player goes to NormalMovement and other controllers go to the stun handler's exit state. A
    /// non-player with no stun handler stays in Freeze.
    /// </summary>
    private void QuitFreezeState()
    {
        // Check if we're still in freeze state.
        if (statemachine != null && statemachine.IsStateActive("Freeze"))
        {
            if(Manager.controller.controllerType == "Player")
                statemachine.TransitionTo("NormalMovement");
            else if (stun != null)
                statemachine.TransitionTo(stun.exitStateName);
        }
    }

    private void FreezeCurrentAttack(bool freeze)
    {
        if (fightComp == null)
            return;

        fightComp.FreezeAttack = freeze;
    }

    private void FrozeAnim(bool froze)
    {
        // Resuming always sets speed to 1, whatever speed the Animator had before.
        if (MyStatuData.isAnimationFrozen && anim != null)
            anim.Animator.speed = froze ? 0 : 1;
    }

    private void PauseSound(bool pause)
    {
        if (audioEventHandler != null)
            audioEventHandler.SetPauseToControllerInstances(pause);
    }
}
