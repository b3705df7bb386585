using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps characters from standing inside each other: each fixed step a repulsor whose bounds
/// overlap another's is pushed horizontally away from it at the data's repulseForce (smallRepulseForce
/// when NeedToSetSmallRepulse), and, when blocked, cannot move on toward it.
/// </summary>
public class OverlapRepulsorBehaviour : MagicBehavior, IFlagable, IOnEnable, IOnDisable, IOnFixedUpdate
{
    public class Data : GameData
    {
        public float repulseForce = 6f;
        public float smallRepulseForce = 1.5f;
        /// <summary>Whether a dashing player is stopped by this controller.</summary>
        public HandleBool blockDash = new HandleBool(false, nameof(blockDash), typeof(OverlapRepulsorBehaviour));
        public HandleBool movingAttacksBlockPlayer = new HandleBool(false, nameof(movingAttacksBlockPlayer), typeof(OverlapRepulsorBehaviour));
    }

    [Serializable] public class Couple : FlagDataCouple<Data> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<Data, Couple> { }
    public CustomFlagToData allData = new CustomFlagToData();

    public ControllerMovement move;
    public ClassicFightComponent fight;
    /// <summary>The player's character, when this repulsor is a player's; null for the others.</summary>
    public UserControllableSimple userController;

    protected bool isBlocked;

    private static readonly List<OverlapRepulsorBehaviour> active = new List<OverlapRepulsorBehaviour>();
    private readonly Dictionary<OverlapRepulsorBehaviour, float> lastDirections = new Dictionary<OverlapRepulsorBehaviour, float>();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allData.DefaultData == null)
        {
            allData.SetDefaultData(ScriptableObject.CreateInstance<Data>());
        }
        if (move == null)
        {
            move = controller.GetComponentInChildren<ControllerMovement>();
        }
        if (fight == null)
        {
            fight = controller.GetComponentInChildren<ClassicFightComponent>();
        }
        if (userController == null)
        {
            userController = controller.GetComponentInChildren<UserControllableSimple>();
        }
    }

    public void SetThisFlags(List<Flag> flags)
    {
        allData.RefreshCurrentDataFromFlags(flags);
    }

    public void OnEnableBehavior()
    {
        active.Add(this);
    }

    public void OnDisableBehavior()
    {
        active.Remove(this);
        lastDirections.Clear();
    }

    public void OnFixedUpdate()
    {
        Bounds bounds = move.GetBounds();
        foreach (OverlapRepulsorBehaviour other in active.ToArray())
        {
            if (other == this || other == null || other.controller == controller || !bounds.Intersects(other.move.GetBounds()))
            {
                lastDirections.Remove(other);
                continue;
            }
            ControllerInfo info = new ControllerInfo { repulser = other };
            if (CanApplyRepulsion(info))
            {
                lastDirections[other] = Mathf.Sign(ApplyRepulsion(info));
            }
        }
    }

    /// <summary>1 when the other controller is to the left (so this one is pushed right), -1 when it is to the right.</summary>
    protected float GetRepulsorDirection(ControllerInfo info)
    {
        return Mathf.Sign(move.GetControllerCenter().x - info.repulser.move.GetControllerCenter().x);
    }

    protected bool IsAttacking(ControllerInfo info)
    {
        return info.repulser.fight != null && info.repulser.fight.IsInAtk;
    }

    /// <summary>Pushes this controller away from the other (along forceDirection when it is not 0); returns the movement added.</summary>
    protected virtual float ApplyRepulsion(ControllerInfo otherController, float forceDirection = 0.0f)
    {
        float direction = forceDirection;
        if (direction == 0f)
        {
            direction = ForceOnlyRepulseOneDir(otherController) && lastDirections.TryGetValue(otherController.repulser, out float last)
                ? last : GetRepulsorDirection(otherController);
        }
        float force = (NeedToSetSmallRepulse(otherController) ? allData.CurrentData.smallRepulseForce : allData.CurrentData.repulseForce) * direction;
        if (isBlocked && Mathf.Sign(move.Velocity.x) != Mathf.Sign(direction))
        {
            move.SetMovement(new Vector2(0f, move.Velocity.y));
        }
        isBlocked = false;
        move.AddMovement(new Vector2(force, 0f));
        return force;
    }

    protected virtual bool NeedToSetSmallRepulse(ControllerInfo info)
    {
        return false;
    }

    protected virtual bool CanApplyRepulsion(ControllerInfo info)
    {
        return true;
    }

    protected virtual bool ShouldControllerInfoBlock(ControllerInfo info)
    {
        return false;
    }

    /// <summary>True to keep pushing the way it pushed at the overlap's start, even when the centres cross.</summary>
    protected virtual bool ForceOnlyRepulseOneDir(ControllerInfo otherController)
    {
        return false;
    }

    protected virtual bool IsInMovingAttack(ControllerInfo info)
    {
        return false;
    }
}
