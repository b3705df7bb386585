/*
 * Makes a bumper eject the first player when that player hits it, or when a listed projectile
 * weapon hits it while the player is within that entry's radius. On a valid hit it stops melee
 * attacks, calls EjectionManager, can suspend gravity for a while, plays animations on both sides,
 * and starts cooldown and ejection timers. During the ejection window, OnFixedUpdate reduces air
 * inertia from horizontal input along a curve, and ends the ejection early if the player's head
 * hits a roof. As a door-disabled object it is hidden in secret rooms and released to the pool
 * otherwise.
 */
using System.Collections.Generic;
using Magic;
using Magic.Helpers;
using Magic.Particles;
using UnityEngine;

public class BumperManager : MagicBehavior, IOnEnable, IOnDisable, IOnFixedUpdate, Magic.RoomEditor.IDoorDisable
{
    public ClassicHealthManager healthManager;
    public CheapControllerAnimation animCtrl;
    public DamageReceiver dmgReceiver;
    public BumperManagerData data;

    /// <summary>
    /// isInCooldown is cleared hitCoolDown seconds after a bump. isInEjection is cleared
    /// impulseTime seconds after a bump, or earlier on a roof hit.
    /// </summary>
    private bool isInCooldown = false;
    private bool isInEjection = false;
    /// <summary>
    /// These are cached from the player controller at the end of OnHit and read by OnFixedUpdate
    /// while isInEjection is set. move is fetched only once.
    /// </summary>
    private GroundControllerMovementClassic ground;
    private PlayerDeathApprenticeControllableController playercontrol;
    private PatternDetector patternDetector;
    private BaseControllerMovement move;
    private GenericGravityHandler gravHandler;
    /// <summary>
    /// Seconds since the last ejection began; reset by each bump and advanced in fixed steps.
    /// </summary>
    float timer = 0;

    /// <summary>
    /// Animator hashes computed in OnEnableBehavior, so data must be set before the behaviour is
    /// enabled.
    /// </summary>
    int animPlayerIndex;
    int animGetHitIndex;

    /// <summary>
    /// Subscribed to the health manager's damage event. Errors in the bump sequence are logged, not
    /// thrown.
    /// </summary>
    public void OnHit()
    {
        if (PlayerSpawner.AtLeastOneSpawnedPlayer() == false)
            return;

        try
        {
            var firstPlayer = PlayerSpawner.GetFirstPlayer();
            if (CanUseBump())
            {
                MagicCustomController mcc = (PlayerSpawner.GetFirstPlayer() as MagicBehavior).controller;
                bool hasMeleeFight = mcc.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmfc);
                // pmfc is read only when hasMeleeFight is set. A hit from the rest-weapon attack
                // does not bounce.
                if (hasMeleeFight && pmfc.UseRestWeaponAttack)
                    return;

                if (hasMeleeFight)
                {
                    pmfc.StopAllAttacks();
                }

                if (move == null)
                {
                    mcc.TryGetSpecificBehavior(out move);
                }
                if (mcc.TryGetSpecificBehavior(out EjectionManager em))
                {
                    em.basicEjection(data.impulseDirection, data.impulseForce, data.impulseTime, data.animationCurve, data.freeze, data.priority);
                    isInCooldown = true;
                    // The RunAfter callbacks only clear flags. A new bump in the meantime sets
                    // both flags and resets timer again.
                    MagicUtility.RunAfter(() => { isInCooldown = false; }, data.hitCoolDown, false);
                    isInEjection = true;
                    MagicUtility.RunAfter(() => { isInEjection = false; }, data.impulseTime, false);
                    timer = 0;
                }

                if (data.dontApplyGravityOnEjection && mcc.TryGetSpecificBehavior(out gravHandler))
                {
                    gravHandler.ShouldApplyGravity = false;
                    // gravHandler is cached as a field, so the delayed restore and OnFixedUpdate's
                    // roof branch use the handler found here.
                    MagicUtility.RunAfter(() => { gravHandler.ShouldApplyGravity = true; }, data.reApplyGravityTimer, false);

                }                    

                ControllerAnimation pAnimationCOncrollerAnim = null;
                if (mcc.TryGetSpecificBehavior(out pAnimationCOncrollerAnim))
                {
                    pAnimationCOncrollerAnim.PlayAnim(animPlayerIndex);
                }

                if (mcc.TryGetSpecificBehavior(out DAJumpHandler jump))
                {
                    jump.HadJumped = true;
                }

                animCtrl.PlayAnim(animGetHitIndex);

                mcc.TryGetSpecificBehavior(out ground);
                mcc.TryGetSpecificBehavior(out playercontrol);
                mcc.TryGetSpecificBehavior(out patternDetector);
            }
        }
        catch (System.Exception e)
        {
            MagicDebug.DebugLogException(e);
        }
    }

    /// <summary>
    /// The hit counts if the last fight collider belongs to the first player's controller.
    /// Otherwise it counts when the collider's weapon flag matches an exception and the player's
    /// center is closer than that exception's radius. With radius 1, a player 0.8 away bounces and
    /// one 1.2 away does not. Cooldown blocks both cases.
    /// </summary>
    bool CanUseBump()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null || isInCooldown == true)
        {
            return false;
        }

        if (dmgReceiver.lastFightCollider.controller == player.controller)
            return true;

        float magn = (player.movementHandler.GetControllerCenter() - transform.position).magnitude;

        for (int i = 0; i < data.projExceptions.Count; i ++)
        {
            if (dmgReceiver.lastFightCollider.WeaponUsedFlag == data.projExceptions[i].weaponFlag
                && magn < data.projExceptions[i].radius)
            {
                return true;
            }
        }

        return false;
    }

    public void OnFixedUpdate()
    {
        if (isInEjection)
        {
            // timer / impulseTime runs from 0 to 1 over the ejection. With full horizontal input
            // and a curve value of 0.5, inertia is 0.5; with no input it stays 1.
            ground.overrideNextAirInertia = 1 - Mathf.Abs(playercontrol.inputHandler.GenericData.Horizontal) * data.airControlCurve.Evaluate(timer / data.impulseTime);
            timer += Time.fixedDeltaTime;

            // A roof hit stops the ejection and clears every movement component, and turns gravity
            // back on at once.
            if (patternDetector.IsHeadHittingRoof())
            {
                isInEjection = false;
                move.ResetMovementVector();
                move.SetVerticalMovement(0);
                move.SetMovement(Vector2.zero);
                move.Velocity = Vector2.zero;
                gravHandler.ShouldApplyGravity = true;
            }
        }
    }

    public void OnEnableBehavior()
    {
        if (healthManager)
            healthManager.OnReceiveDamage += OnHit;

        animPlayerIndex = Animator.StringToHash(data.playerAnimToPlay);
        animGetHitIndex = Animator.StringToHash("GetHit");
    }

    public void OnDisableBehavior()
    {
        if (healthManager)
            healthManager.OnReceiveDamage -= OnHit;
    }

    protected override void LinkAllDependencies()
    {
        if (healthManager == null)
        {
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }

        if (animCtrl == null)
        {
            animCtrl = controller.GetComponentInChildren<CheapControllerAnimation>();
        }
    }

    /// <summary>
    /// In a secret room the controller is only deactivated, so EnableInDoor can show it again;
    /// otherwise it goes back to the pool.
    /// </summary>
    public void DisableInDoor(Magic.RoomEditor.RoomData roomData, bool isSecret = false)
    {
        if(isSecret)
        {
            controller.gameObject.SetActive(false);
            return;
        }
        Magic.Packages.MagicLoading.Runtime.Loading.PoolManager.Release(controller.pooled);
    }

    public void EnableInDoor(Magic.RoomEditor.RoomData roomData)
    {
        controller.gameObject.SetActive(true);
    }
}

/// <summary>
/// Tuning for BumperManager: the values passed to basicEjection, cooldown and gravity timings, the
/// player animation name and the air-control curve.
/// </summary>
public class BumperManagerData : GameData
{
    public Vector2 impulseDirection;
    public float impulseForce;
    public float impulseTime;
    public AnimationCurve animationCurve;
    public float freeze;
    public int priority;
    public float hitCoolDown;
    public string playerAnimToPlay;
    public AnimationCurve airControlCurve;

    public bool dontApplyGravityOnEjection;
    public float reApplyGravityTimer;

    /// <summary>
    /// Projectile weapons that may trigger a bump, each only within its own radius of the bumper.
    /// </summary>
    public List<ProjectileExceptionInfo> projExceptions = new List<ProjectileExceptionInfo>();

    [System.Serializable]
    public class ProjectileExceptionInfo
    {
        public Flag weaponFlag;
        public float radius = 1f;
    }
}
