using System;
using Magic.StateMachine;
using UnityEngine;

/// <summary>
/// Throws its controller: after freeze seconds standing still, it moves along the direction at
/// force times curve(t / time) units per second for time seconds, its own movement cut off. An
/// ejection of lower priority than the running one is ignored. A controller with an Ejected state
/// spends the ejection in it.
/// </summary>
public class EjectionManager : MagicBehavior, IOnFixedUpdate
{
    [StateName]
    public string ejectedState = "Ejected";
    public ControllerMovement movement;
    public StateMachine stateMachine;

    public bool IsEjected { get; private set; }

    public event Action OnEjection;

    private Vector2 direction;
    private float force;
    private float duration;
    private AnimationCurve curve;
    private float freezeLeft;
    private float elapsed;
    private int currentPriority;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<ControllerMovement>();
        }
        if (stateMachine == null)
        {
            stateMachine = controller.GetComponentInChildren<StateMachine>();
        }
    }

    public void basicEjection(Vector2 ejectionDirection, float ejectionForce, float ejectionTime, AnimationCurve ejectionCurve, float freeze, int priority)
    {
        if (IsEjected && priority < currentPriority)
        {
            return;
        }
        if (!IsEjected)
        {
            movement.CanPerformNormalMovement--;
        }
        IsEjected = true;
        direction = ejectionDirection.normalized;
        force = ejectionForce;
        duration = ejectionTime;
        curve = ejectionCurve;
        freezeLeft = freeze;
        elapsed = 0f;
        currentPriority = priority;
        movement.SetMovement(Vector2.zero);
        if (stateMachine != null && stateMachine.GetState(ejectedState) != null)
        {
            stateMachine.TransitionTo(ejectedState, null, true);
        }
        OnEjection?.Invoke();
    }

    public void OnFixedUpdate()
    {
        if (!IsEjected)
        {
            return;
        }
        if (freezeLeft > 0f)
        {
            freezeLeft -= Time.fixedDeltaTime;
            movement.SetMovement(Vector2.zero);
            return;
        }
        if (elapsed >= duration)
        {
            IsEjected = false;
            currentPriority = int.MinValue;
            movement.CanPerformNormalMovement++;
            return;
        }
        float ratio = curve != null && curve.length > 0 ? curve.Evaluate(duration > 0f ? elapsed / duration : 1f) : 1f;
        movement.AddMovement(direction * force * ratio);
        elapsed += Time.fixedDeltaTime;
    }
}
