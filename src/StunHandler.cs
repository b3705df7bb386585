using Magic.StateMachine;
using UnityEngine;

/// <summary>
/// Stuns and freezes its controller: ApplyEffectiveStun sends the state machine to Stun for
/// StunTime seconds (the data's stunTimeWhenBreak when none is set), then back to exitStateName.
/// The game's subclass decides from the hits when to stun.
/// </summary>
public class StunHandler : MagicBehavior, IOnFixedUpdate
{
    private static readonly int stunParam = Animator.StringToHash("isStun");

    public StunHandlerData data;
    [StateName]
    public string exitStateName = "Roaming";
    public StateMachine Statemachine;
    public ClassicHealthManager healthManager;
    public ControllerAnimation anim;
    public ControllerMovement movement;

    public bool IsStun { get; private set; }
    /// <summary>The seconds left of the current stun, or of the next one when set before ApplyEffectiveStun.</summary>
    public float StunTime { get; set; }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (Statemachine == null)
        {
            Statemachine = controller.GetComponentInChildren<StateMachine>();
        }
        if (healthManager == null)
        {
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<ControllerMovement>();
        }
    }

    public void ApplyEffectiveStun()
    {
        if (StunTime <= 0f && data != null)
        {
            StunTime = data.stunTimeWhenBreak;
        }
        if (Statemachine != null && (healthManager == null || !healthManager.IsDead))
        {
            Statemachine.TransitionTo("Stun", null, true);
        }
    }

    public virtual void GetStunHit(AddStunBehavior stunbehavior)
    {
    }

    public virtual void GetStunHitOnProjectile(StunOnProjectile stunbehavior)
    {
    }

    public virtual void GetParalisys(AddParalisysBehavior paralisysData, FightCollider fc)
    {
    }

    /// <summary>Called when a stun has run its time, before the controller leaves the Stun state.</summary>
    public virtual void StunEnded()
    {
    }

    public virtual void IncreaseBonusShieldFromAttack(float amount)
    {
    }

    public virtual void DecreaseBonusShieldFromAttack()
    {
    }

    public virtual void OnFixedUpdate()
    {
    }

    public void EnterStateStun()
    {
        IsStun = true;
        if (movement != null)
        {
            movement.SetMovement(new Vector2(0f, movement.Velocity.y));
            movement.CanPerformNormalMovement--;
        }
        if (anim != null)
        {
            anim.SetBool(stunParam, true);
        }
    }

    public void FixedUpdateStun()
    {
        StunTime -= Time.fixedDeltaTime;
        if (StunTime <= 0f)
        {
            StunTime = 0f;
            StunEnded();
            Statemachine.TransitionTo(exitStateName, null, true);
        }
    }

    public void ExitStateStun()
    {
        IsStun = false;
        StunTime = 0f;
        if (movement != null)
        {
            movement.CanPerformNormalMovement++;
        }
        if (anim != null)
        {
            anim.SetBool(stunParam, false);
            if (anim.Animator != null)
            {
                anim.Animator.speed = 1f;
            }
        }
    }

    /// <summary>A frozen controller stands still; its status (FreezeStatuBehaviour) ends the freeze.</summary>
    public void EnterStateFreeze()
    {
        if (movement != null)
        {
            movement.SetMovement(Vector2.zero);
            movement.CanPerformNormalMovement--;
        }
    }

    public void ExitStateFreeze()
    {
        if (movement != null)
        {
            movement.CanPerformNormalMovement++;
        }
    }
}
