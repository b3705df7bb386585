/*
 * Runs an enemy's combat loop. Each frame it asks the CombatBehaviorHandler whether to leave
 * combat; if not, it passes update and fixed-update ticks to the active combat behaviour and lets
 * it pick a decision against the detector's current target. Leaving combat, whether because every
 * target is lost or because ShouldExitCombat says so, goes through GoRoaming, which resets the
 * behaviour and moves to "Roaming". Two flags shared by CanExitState, Exit and Enter keep the
 * target-lost subscription and the detector state in place across exits to attack-like states.
 */
using System;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class State_Combat : State
{
    public override UnityEngine.Object LinkedData { get { return playerDetector; } }

    public PlayerDetectorBehavior playerDetector;
    public CombatBehaviorHandler combatBehavior;

    public override object Clone()
    {
        return new State_Combat()
        {
            parentStateID = parentStateID,
            childstatesID = new System.Collections.Generic.List<int>(childstatesID),
            tags = new System.Collections.Generic.List<string>(tags),
            stateMachine = stateMachine,
            playerDetector = playerDetector,
            combatBehavior = combatBehavior,
        };
    }

    public override void Init()
    {
        base.Init();
        detectionClear = true;
    }
    public override void Enter()
    {

        // Subscribes only when the previous Exit cleared detection. After an exit to Attack, Dash,
        // Teleport, Stun or MoveTo the handler is still attached, so adding it again would run
        // GoRoaming twice for each event.
        if (detectionClear)
        {
            playerDetector.OnLooseAllTargetEvt += GoRoaming;
        }
        combatBehavior.InitCombatBehaviour();

        // When detection is off, the detector first scans nearby and refreshes its current target,
        // which UpdateState reads, and only then is switched back on.
        if (!playerDetector.DetectionEnable)
        {
            playerDetector.CheckTargetNearby();
            playerDetector.RefreshTarget();
            playerDetector.DetectionEnable = true;
        }


        base.Enter();
    }

    private void GoRoaming()
    {
        combatBehavior.myCombatBehavior.ExitBehaviour();
        combatBehavior.ReinitCooldown();
        combatBehavior.CleanForcedDecisions();
        StateMachine.TransitionTo("Roaming");
    }

    public override void UpdateState()
    {

        if (combatBehavior.ShouldExitCombat(playerDetector.CurrentTarget))
        {
            GoRoaming();
            return;
        }
        combatBehavior.myCombatBehavior.CombatUpdate();
        combatBehavior.CheckPossibleDecision(playerDetector.CurrentTarget);

        base.UpdateState();
    }

    public override void LateUpdateState()
    {
        base.LateUpdateState();
    }
    public override void FixedUpdateState()
    {
        combatBehavior.myCombatBehavior.CombatFixedUpdate();
        base.FixedUpdateState();
    }

    public override void Exit()
    {


        // The flag holds the value set by the latest CanExitState call. Example: leaving for
        // "Roaming" makes it true, so the handler is detached and the detector is cleared. Leaving
        // for "Attack" makes it false, so everything stays attached and detectionClear is set
        // false for the next Enter.
        if (needToClearDetection)
        {
            playerDetector.OnLooseAllTargetEvt -= GoRoaming;
            detectionClear = true;
            playerDetector.DetectionEnable = true;
            playerDetector.ClearAllPlayers();
        }
        else
        {
            detectionClear = false;
        }
        base.Exit();
    }

    private bool detectionClear  =true;

    public override void ReceiveMessage(Enum enumValue, object value)
    {
        base.ReceiveMessage(enumValue, value);
    }
    public override bool TransitionOverride(string tag)
    {
        return base.TransitionOverride("");
    }

    private bool needToClearDetection;

    public override bool CanExitState(string nextStateTag)
    {
        needToClearDetection = (nextStateTag != "Attack" && nextStateTag != "Dash" && nextStateTag != "Teleport" && nextStateTag != "Stun" && nextStateTag != "MoveTo");

        return base.CanExitState(nextStateTag);
    }

    public override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (playerDetector == null)
            playerDetector = stateMachine.controller.GetComponentInChildren<PlayerDetectorBehavior>();

        if (combatBehavior == null)
            combatBehavior = stateMachine.controller.GetComponentInChildren<CombatBehaviorHandler>();

    }
}
