/*
 * Abstract base for enemy movement that depends on a detected target, with subclasses supplying
 * DoMovement and OnFixedUpdate. CombatFixedUpdate moves through EffectiveMove when moveType allows
 * it and turns the mesh toward or away from the target. Unity's FixedUpdate runs the subclass hook
 * and manages canMove, which subclasses, a restoring timer and delayed re-enables after spawn or
 * damage all share. Both paths need a current target, and FixedUpdate also skips while stunned.
 */
using UnityEngine;
using Magic;
using Magic.Helpers;

public abstract class PlayerDependingMovementCombatBehavior : CombatBehavior, IOnEnable, IOnDisable
{
    public enum MoveWhen
    {
        Always,
        WhenNoPossibleDecisions
    }
    public PlayerDetectorBehavior playerDetect;
    public BaseControllerMovement move;
    public UturnHandler uturn;
    public ControllerAnimation anim;
    public Magic.StateMachine.StateMachine Statemachine;
    public ClassicHealthManager HealthManager;
    public WallCheckController walls;
    public CombatBehaviorHandler combatBeh;


    public bool lookAtTarget = true;

    public MoveWhen moveType;

    public float TimeBeforeGoingToNormalMovement = 1;

    // --- Timer Handling
    public float OnHitStopMovingTimer = 0.5f;
    public float OnStartStopMovingTimer = 0.5f;

    // --- Inner movement handling
    protected bool canMove = true;
    protected float timer = 0;

    private bool CanExecute()
    {
        // WhenNoPossibleDecisions moves only while the combat handler reports no attack available
        // against the current target.
        switch (moveType)
        {
            case MoveWhen.Always:
                return true;
            case MoveWhen.WhenNoPossibleDecisions:
                if(combatBeh.AtLeastOnePossibleAtk(playerDetect.CurrentTarget) == false)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    public override void CombatFixedUpdate()
    {
        if (playerDetect.CurrentTarget)
        {
            if (CanExecute())
            {
                EffectiveMove();
            }

            if (!uturn.IsPerformingUturn())
            {

                if (uturn.CanPerformUturn)
                {
                    // A target to the left gives -1 when lookAtTarget is set and 1 when not; for
                    // example, a gap of -3 with lookAtTarget faces left.
                    float distanceToTarget = (GetPlayerDistance() < 0) ? (lookAtTarget ? -1 : 1) : (lookAtTarget ? 1 : -1);
                    uturn.MeshDirectionChoose(distanceToTarget, 0, 0, false, false);
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // If the target is already dead, no need to continue moving towards
        if (Statemachine.IsStateActive("Stun") == false && playerDetect.CurrentTarget)
        {
            if (CanExecute())
            {
                // Movement that has been off longer than TimeBeforeGoingToNormalMovement is
                // switched back on before the subclass hook runs, and the hook may switch it off
                // again.
                if (timer > TimeBeforeGoingToNormalMovement)
                {
                    canMove = true;
                }

                OnFixedUpdate();

                if (anim != null && canMove == false)
                {
                    anim.SetFloat(AnimToHashCode.desiredSpeedX, 0f);
                }

                // timer counts only while movement is off and restarts at 0 once movement is on.
                if (canMove == false)
                {
                    timer += Time.fixedDeltaTime;
                }
                else
                {
                    timer = 0;
                }
            }
        }
    }


    public override void CombatUpdate()
    {

        return;
    }

    public override void ExitBehaviour()
    {
        return;
    }

    public override bool CanChoose()
    {
        // Not choosable while a U-turn is running.
        return !uturn.IsPerformingUturn();
    }

    /// <summary>
    /// Each call schedules its own re-enable after the given number of seconds.
    /// </summary>
    public void DisableMovementForTimer(float timer)
    {
        this.canMove = false;
        MagicUtility.RunAfter(() =>
        {
            this.canMove = true;
        }, timer);

    }

    /// <summary>
    /// Subclasses overriding this call base so the damage subscription and start pause still
    /// happen; OnDisableBehavior removes the subscription.
    /// </summary>
    public virtual void OnEnableBehavior()
    {
        HealthManager.OnReceiveDamage += OnDamageReceived;
        DisableMovementForTimer(OnStartStopMovingTimer);
    }

    public void OnDisableBehavior()
    {
        HealthManager.OnReceiveDamage -= OnDamageReceived;
    }

    private void OnDamageReceived()
    {
        DisableMovementForTimer(OnHitStopMovingTimer);
    }

    private void EffectiveMove()
    {
        // No movement while a U-turn is in progress; wall cases are handled by the branches below.
        if (uturn.IsPerformingUturn()) return;

        //Stop if walls 
        if (!walls || !walls.HasWallOrCliffFront)
        {
            // Moves only when allowed and the current horizontal speed is positive. With no
            // WallCheckController the wall check is skipped.
            if (canMove && move.allData.CurrentData.speedXHandle.GetValue(controller) > 0)
            {
                DoMovement();

                //end anim
                uturn.animationContr.SetFloat(AnimToHashCode.desiredSpeedX, 1f);
                uturn.animationContr.SetBool(AnimToHashCode.followTarget, true);
            }
        }
        else
        {
            // A wall or cliff ahead only zeroes the animation speed; DoMovement is not called.
            uturn.animationContr.SetFloat(AnimToHashCode.desiredSpeedX, 0f);
        }
    }

    protected float GetPlayerDistance()
    {
        // Signed x gap from the controller centre to the target, positive when the target is to
        // the right.
        return playerDetect.CurrentTarget.Transform.position.x - move.GetControllerCenter().x;
    }

    protected virtual void DoMovement()
    {
    }

    protected virtual void OnFixedUpdate()
    {
    }

    protected override void LinkAllDependencies()
    {
        if (this.playerDetect == null)
        {
            this.playerDetect = controller.GetComponentInChildren<PlayerDetectorBehavior>();
        }

        if (this.move == null)
        {
            this.move = controller.GetComponentInChildren<BaseControllerMovement>();
        }

        if (this.walls == null)
        {
            this.walls = controller.GetComponentInChildren<WallCheckController>();
        }

        if (this.combatBeh == null)
        {
            this.combatBeh = controller.GetComponentInChildren<CombatBehaviorHandler>();
        }

        if (this.uturn == null)
        {
            this.uturn = controller.GetComponentInChildren<UturnHandler>();
        }

        if (this.anim == null)
        {
            this.anim = controller.GetComponentInChildren<ControllerAnimation>();
        }

        if (this.Statemachine == null)
        {
            // These two are searched from the root object, the others from the controller.
            this.Statemachine = transform.root.GetComponentInChildren<Magic.StateMachine.StateMachine>();
        }

        if (this.HealthManager == null)
        {
            this.HealthManager = transform.root.GetComponentInChildren<ClassicHealthManager>();
        }
    }
}
