/*
 * Drives a flying enemy that circles above its detected target and then dives at it, all from
 * CombatFixedUpdate on each physics step. While inCharge is false, FlyAround climbs to a band
 * above the target, bobs on a sine wave, flips its horizontal direction on a timer or at walls,
 * and counts time until GoToCharge locks a dive direction. Charge then runs a wind-up, tilts the
 * sprite and accelerates along that direction until a stop condition calls ExitBehaviour.
 * ExitBehaviour clears lastTarget, so the next step reacquires the target and starts a fresh
 * fly-around phase. Tuning values come from allData.CurrentData, fed by SetThisFlags.
 */
using Magic;
using Magic.Animation;
using Magic.Data;
using Magic.Flag;
using Magic.Flag.Collection;
using Magic.Helpers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using UnityEngine.Serialization;

public class FlyAroundAndChargePlayer : CombatBehavior, IFlagable
{
    /// <summary>
    /// Maps flags to FlyAroundAndChargePlayerData sets; every tuning value used below is read
    /// through allData.CurrentData.
    /// </summary>
    public CustomFlagToData allData = new CustomFlagToData();

    public FlyControllerMovement move;
    public UturnHandler uturn;
    public PlayerDetectorBehavior playerDetect;
    public FightComponent fightComp;
    public ControllerAnimation animContr;
    public PatternDetector patternDetector;

    public DamageReceiver damageReceiver;

    public FightCollider fightCollider;
    public Magic.StateMachine.StateMachine stateMachine;



    /// <summary>
    /// Movement component of the target being circled. Null means there is no active engagement,
    /// and CombatFixedUpdate then reacquires it and resets the fly-around timer.
    /// </summary>
    private ControllerMovement lastTarget;



    /// <summary>
    /// Anchor point. While flying it sits beside and above the target; once a charge is chosen it
    /// is the target's center, and Charge measures its stop distance from it.
    /// </summary>
    private Vector2 targetPosition;
    /// <summary>
    /// Direction locked at charge start; it may not be unit length after the minimum vertical
    /// adjustment in GoToCharge.
    /// </summary>
    private Vector2 chargeDirection;
    /// <summary>
    /// Seconds spent in the current fly-around phase, compared with flyAroundDuration and
    /// maxFlyingTimeBeforeAttacking to trigger a charge.
    /// </summary>
    private float flyAroudTimer;
    /// <summary>
    /// Seconds since the charge began; it drives wind-up, launch timing and the speed curve, and
    /// ExitBehaviour sets it back to zero.
    /// </summary>
    private float chargeTimer;
    /// <summary>
    /// Seconds since the last direction flip, compared with changeTargetEveryDuration.
    /// </summary>
    private float lastChangeTarget;
    /// <summary>
    /// inCharge selects Charge over FlyAround. inPreCharge stays true until the launch step and
    /// marks the wind-up that a hit may interrupt.
    /// </summary>
    private bool inCharge;
    private bool inPreCharge;
    /// <summary>
    /// Drawn at random for each engagement from the data's flyAroundDuration range.
    /// </summary>
    private float flyAroundDuration;
    private float changeTargetEveryDuration;
    /// <summary>
    /// Alternates between 1 and -1 on each target choice, so the anchor switches sides of the
    /// target.
    /// </summary>
    private float lastSignXPosition = 1;
    /// <summary>
    /// Only x is used, as the phase of the sine that eases horizontal speed in; starting at -1.5
    /// gives sin(-1.5)/2 + 0.5 ≈ 0.001, so the enemy begins with almost no sideways motion.
    /// </summary>
    private Vector2 startTimer = new Vector2(-1.5f, 0);
    // Variable to track if the enemy has reached the maximum height
    private bool highReachedOnce = false;
    private float playerAirTimer;

    private float yPlayerPos;


    /// <summary>
    /// Hands the current flags to allData so that CurrentData reflects them.
    /// </summary>
    public void SetThisFlags(List<Flag> flags)
    {
        allData.RefreshCurrentDataFromFlags(flags);
    }

    public void OnEnable()
    {

        if (damageReceiver)
        {
            // Subscribed here and removed in OnDisable, so hit handling runs only while enabled
            // and subscriptions do not pile up across re-enables.
            damageReceiver.OnReceiveHit += OnDamageReceive;
        }
        // Each enable starts heading a random way, -1 or 1.
        customDir = ChoseRandomDirection();
    }

    public void OnDisable()
    {

        if (damageReceiver)
        {
            damageReceiver.OnReceiveHit -= OnDamageReceive;
        }
    }

    /// <summary>
    /// Runs one physics step of circling: eases in horizontal motion, adjusts vertical intent by
    /// height band, steers, flips direction when due, and decides whether to start a charge.
    /// </summary>
    public void FlyAround(ControllerMovement target)
    {
        if (playerDetect.CurrentTarget == null)
        {
            return;
        }
        // With no horizontal speed, the animator's desiredSpeedX parameter is forced to zero.
        if (move.allData.CurrentData.speedXHandle.GetValue(controller) <= 0)
        {
            uturn.animationContr.SetFloat(
           AnimToHashCode.desiredSpeedX,
           0);
        }
        if (lastTarget != target)
        {
            lastTarget = target;
            ChooseTargetPosition();
        }

        yPlayerPos = playerDetect.CurrentTarget.transform.position.y;


        // Horizontal intent, sin(phase)/2 + 0.5, stays between 0 and 1. At phase 0 it is 0.5, at
        // about 1.57 it peaks at 1, and it keeps cycling as the phase grows.
        toTarget = new Vector2(((float)Mathf.Sin((startTimer.x)) / 2f) + 0.5f, toTarget.y);

        startTimer.x += Time.deltaTime;


        // While climbing, vertical intent grows by one frame time per step, so a longer climb
        // makes the normalized steering more upward. For example, with flyHight 5 and maxFlyHight
        // 1.5 the enemy climbs until 5 above the target, descends when more than 6.5 away
        // vertically, and otherwise bobs.
        if (Mathf.Abs(transform.position.y - yPlayerPos) <
        allData.CurrentData.flyHight && !highReachedOnce)
        {
            toTarget.y += Time.deltaTime;
        }
        else if (transform.position.y < yPlayerPos + allData.CurrentData.flyHight
        && !highReachedOnce)
        {

            toTarget.y += Time.deltaTime;
        }
        else if (Mathf.Abs(transform.position.y - yPlayerPos) >
        allData.CurrentData.flyHight + allData.CurrentData.maxFlyHight)
        {

            // When too far vertically from the target, intent shrinks step by step and steers back
            // down; this branch also applies after the band has been reached.
            toTarget.y -= Time.deltaTime;
        }
        else
        {
            // Inside the band the climb is latched as done and intent becomes a sine of game time.
            // With speed 4 and amplitudeCoef 2 it swings between -0.5 and 0.5 with a period of
            // about 1.57 seconds.
            highReachedOnce = true;
            toTarget.y = Mathf.Sin((Time.time) *
            allData.CurrentData.intervalRepetitionSpeed) / allData.CurrentData.amplitudeCoef;
        }
        // Check if the enemy is hitting a ceiling
        if (patternDetector.IsHeadHittingRoof(0.3f, allData.CurrentData.maxCeilingDistance) == true)
        {
            // A ceiling within maxCeilingDistance also counts as height reached and cancels
            // vertical intent, so the enemy holds its altitude under low roofs.
            highReachedOnce = true;
            toTarget.y = 0;
        }






        // The vector is normalized, so only the ratio of horizontal to vertical intent sets the
        // heading; customDir picks left or right.
        GoToTarget(new Vector2(toTarget.x * customDir,
                    toTarget.y).normalized);

        // Flips direction when the timer has elapsed after the climb finished, or when a wall is
        // ahead. canTurn blocks repeated wall flips until ChooseTargetPosition re-enables it 0.1
        // seconds later.
        if ((lastChangeTarget > changeTargetEveryDuration && highReachedOnce)
        || (uturn.wallCheckController.HasWallFront && canTurn))
        {
            canTurn = false;
            // Passing false keeps customDir unchanged, so the flip on the next line always
            // reverses it.
            ChooseTargetPosition(false);
            customDir *= -1;
            lastChangeTarget = 0;
        }
        else
        {
            lastChangeTarget += Time.fixedDeltaTime;
        }



        // Charges when the phase has lasted long enough and the target is horizontally far enough
        // away, or unconditionally once maxFlyingTimeBeforeAttacking is exceeded.
        if ((flyAroudTimer > flyAroundDuration
        && Mathf.Abs(transform.position.x -
        playerDetect.CurrentTarget.transform.position.x) >
        allData.CurrentData.minXDistanceToCharge)
        || (flyAroudTimer > allData.CurrentData.maxFlyingTimeBeforeAttacking))
        {
            GoToCharge();
            return;
        }
        else
        {
            if (!patternDetector.CheckGroundUnderWithDistance(
                           patternDetector.room.myRoom.WorldToCell(lastTarget
                           .GetControllerCenter()),
                           1f,
                           0.5f))
            {
                playerAirTimer += Time.fixedDeltaTime;
            }
            else
            {
                playerAirTimer = 0;
            }
        }



        flyAroudTimer += Time.fixedDeltaTime;

    }

    /// <summary>
    /// Switches to charging: aims at the target's current center, applies the direction limits, and
    /// optionally starts the charge animations.
    /// </summary>
    private void GoToCharge()
    {

        inCharge = true;
        inPreCharge = true;
        ChooseChargeTargetPosition();
        chargeDirection = (targetPosition -
            (Vector2)move.GetControllerCenter()).normalized;

        // When upward charges are barred, an upward direction is mirrored downward.
        if (allData.CurrentData.cantChargeUp && chargeDirection.y > 0)
        {
            chargeDirection.y *= -1;
        }
        // Enforces a minimum vertical component without renormalizing. For example, with
        // cantChargeUp and a minimum of 0.3, (0.995, 0.1) becomes (0.995, -0.1) and then (0.995,
        // -0.3).
        if (Mathf.Abs(chargeDirection.y) < allData.CurrentData.chargeMinVerticalDir)
        {
            chargeDirection.y = Mathf.Sign(chargeDirection.y) *
            allData.CurrentData.chargeMinVerticalDir;
        }


        if (allData.CurrentData.playSpecificAnimDuringCharge)
        {
            fightComp.fightAnimator.Play(allData.CurrentData
            .chargeColsAnimationStateName);
            fightComp.animContr.PlayAnim(allData.CurrentData
            .chargeVisualAnimationStateName);
        }
    }




    /// <summary>
    /// Undoes the dive tilt applied to the renderer during Charge.
    /// </summary>
    void ResetOrientationOnImpact()
    {
        if (animContr.GetCurrentRendererObject() != null)
        {
            animContr.GetCurrentRendererObject().transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
    /// <summary>
    /// Runs one physics step of the charge. It ends the charge on any stop condition and otherwise
    /// advances the wind-up or the dive.
    /// </summary>
    public void Charge(ControllerMovement target)
    {
        Vector2 lastDirection = (targetPosition -
        (Vector2)move.GetControllerCenter());

        Vector3 lastDistance = (lastTarget.GetControllerCenter() -
        move.GetControllerCenter());
        // Scales the charge animation so its clip fits into beginMChargeOffsetTime; a 0.5 second
        // clip with a 0.1 second offset plays at speed 5. Otherwise the animation runs at normal
        // speed.
        if (animContr.Animator &&
            animContr.Animator.GetCurrentAnimatorStateInfo(0).IsName(
            allData.CurrentData.chargeVisualAnimationStateName) &&
            allData.CurrentData.beginMChargeOffsetTime > 0)
        {
            float clipLength = animContr.Animator.GetCurrentAnimatorClipInfo(0)[0].clip.length;

            // Calculate and set the new playback speed
            float animSpeedRatio = clipLength / allData.CurrentData
            .beginMChargeOffsetTime;


            animContr.SetFloat(AnimToHashCode.attackSpeed, animSpeedRatio);
        }
        else
        {
            animContr.SetFloat(AnimToHashCode.attackSpeed, 1);
        }

        fightCollider.CurrentDamage = allData.CurrentData.ChargeDamage;

        // Stop conditions are compared on squared lengths to avoid a square root (0.25 squared is
        // 0.0625). They are: close to the stored target point; grounded when not stopping there;
        // close to the target's live center; or a wall in front.
        if ((allData.CurrentData.stopAtTargetLastPos &&
        allData.CurrentData.chargeMinDistToTarget *
        allData.CurrentData.chargeMinDistToTarget >
        lastDirection.sqrMagnitude) || (!allData.CurrentData.stopAtTargetLastPos
        && CheckGround()) || allData.CurrentData.chargeMinDistToTarget *
        allData.CurrentData.chargeMinDistToTarget >
        lastDistance.sqrMagnitude || patternDetector.HasWallInFront(true, 2))
        {
            // ExitBehaviour clears lastTarget, so the next step reacquires the target and begins a
            // new fly-around phase.
            ExitBehaviour();
            this.fightComp.PerformAttackWithWeapon(null);
            // Runs the configured actions and resets the climb and ease-in state for that next
            // phase.
            ApplyOnHitAction();

            customDir = ChoseRandomDirection();


        }
        else
        {

            // Launch phase. Once past the offset time, the sprite is tilted on the first launch
            // step only, while inPreCharge is still true, and is then driven along chargeDirection
            // every step.
            if (chargeTimer > allData.CurrentData.beginMChargeOffsetTime)
            {
                if (animContr.GetCurrentRendererObject() != null)
                {
                    if (inPreCharge)
                    {
                        // The tilt is the direction's angle plus 45 or -45 degrees depending on
                        // sprite facing; for example, direction (1, -1) with facing 1 gives -45 +
                        // 45 = 0.
                        float angleToStart = 0;
                        if (uturn.GetSpriteDirection() == 1)
                        {
                            angleToStart = 45;
                        }
                        else
                        {
                            angleToStart = -45;
                        }



                        animContr.GetCurrentRendererObject().transform.rotation =
                        Quaternion.Euler(0, 0, (angleToStart) +
                        Mathf.Atan2(chargeDirection.y, chargeDirection.x) * Mathf.Rad2Deg);
                    }
                }



                ChargeToTarget(chargeDirection);


                inPreCharge = false;
            }
            else if (inPreCharge && chargeTimer > allData.CurrentData.timeBeforeChargeImpulsion)
            {
                PreChargeMovement(chargeDirection * Mathf.Sin(chargeTimer - 1) *
                allData.CurrentData.movementBeforeChargeDistanceMultiplier);
            }
            chargeTimer += Time.fixedDeltaTime;
        }









    }

    /// <summary>
    /// True when ground is detected below and the enemy's own y position lies in the lower half of
    /// its unit cell; for example, y 3.3 passes and 3.7 fails.
    /// </summary>
    bool CheckGround()
    {
        float positionYPlayer = move.GetPosition().y;
        if (patternDetector.HasGroundUnderSimple(true)
        && positionYPlayer - Mathf.FloorToInt(positionYPlayer) < 0.5f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the anchor flyHight to the side of the target and flyHight above it, alternating
    /// sides per call. It also re-rolls direction if allowed, draws the next flip interval, and
    /// re-enables wall turns after 0.1 seconds.
    /// </summary>
    private void ChooseTargetPosition(bool CanChangeDir = true)
    {
        lastSignXPosition *= -1;

        targetPosition = lastTarget.GetControllerCenter() +
            Vector3.right * lastSignXPosition *
            allData.CurrentData.flyHight + Vector3.up *
            allData.CurrentData.flyHight;
        customDir = ChoseRandomDirection(CanChangeDir);

        changeTargetEveryDuration =
        Random.Range(allData.CurrentData.changeTargetEvery.x,
        allData.CurrentData.changeTargetEvery.y);
        MagicUtility.RunAfter(() =>
        {
            canTurn = true;
        }, 0.1f);


    }

    /// <summary>
    /// Aims at the target's current center and turns the sprite toward it before the charge.
    /// </summary>
    private void ChooseChargeTargetPosition()
    {
        lastSignXPosition *= -1;

        targetPosition = lastTarget.GetControllerCenter();
        chargeDirection = (targetPosition -
            (Vector2)move.GetControllerCenter()).normalized;

        uturn.MeshDirectionChoose(chargeDirection.x, chargeDirection.y, 1f,
        false, true);
    }

    /// <summary>
    /// Flies with the normal speed overrides and faces the movement direction.
    /// </summary>
    private void GoToTarget(Vector2 toTarget)
    {
        move.NormalMovement(toTarget.x, toTarget.y,
                                  allData.CurrentData.overrideSpeedX,
                                  allData.CurrentData.overrideSpeedY);
        uturn.MeshDirectionChoose(toTarget.x, toTarget.y, 1f, false, false);
    }

    /// <summary>
    /// Speed is scaled by the curve sampled at time since launch divided by
    /// chargeSpeedRatioDuration; with offset 0.1, duration 1 and chargeTimer 0.6, it samples the
    /// curve at 0.5.
    /// </summary>
    private void ChargeToTarget(Vector2 toTarget)
    {
        float value = allData.CurrentData.chargeSpeedRatio.Evaluate((chargeTimer - allData.CurrentData.beginMChargeOffsetTime)
        / allData.CurrentData.chargeSpeedRatioDuration);
        move.NormalMovement(toTarget.x, toTarget.y,
                                 value * allData.CurrentData.chargeOverrideSpeedX,
                                 value * allData.CurrentData.chargeOverrideSpeedY);
        uturn.MeshDirectionChoose(toTarget.x, toTarget.y, 1f, false, false);
    }



    /// <summary>
    /// Moves without turning the sprite, so the wind-up keeps facing the target.
    /// </summary>
    private void PreChargeMovement(Vector2 toTarget)
    {
        move.NormalMovement(toTarget.x, toTarget.y,
                                  allData.CurrentData.overrideSpeedX,
                                  allData.CurrentData.overrideSpeedY);
    }


    /// <summary>
    /// Random.Range with ints excludes the maximum, so it returns -1 or 0 and both directions are
    /// equally likely. With CanChange false, the current direction is kept.
    /// </summary>
    private float ChoseRandomDirection(bool CanChange = true)
    {
        if (CanChange)
        {
            if (Random.Range(-1, 1) < 0)
            {
                return -1;
            }
            return 1;
        }
        return customDir;


    }



    /// <summary>
    /// A hit during a charge exits it, depending on whether the enemy is still winding up, and
    /// fires the end trigger.
    /// </summary>
    private void OnDamageReceive(FightCollider obj)
    {
        if (inCharge)
        {
            if ((inPreCharge && allData.CurrentData.interuptPreparationOnHit) ||
            (!inPreCharge && allData.CurrentData.interuptChargeOnHit))
            {
                ExitBehaviour();
                fightComp.animContr.SetTriggerAndReset(
                    Animator.StringToHash(allData.CurrentData.endAnimTrigger),
                    Time.fixedDeltaTime * 2f);
            }
        }
    }






    /// <summary>
    /// Fills only references left empty, searching the controller's children; references that are
    /// already assigned stay as they are.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (move == null)
        {
            move = controller.GetComponentInChildren<FlyControllerMovement>();
        }
        if (uturn == null)
        {
            uturn = controller.GetComponentInChildren<UturnHandler>();
        }
        if (playerDetect == null)
        {
            playerDetect = controller.GetComponentInChildren<PlayerDetectorBehavior>();
        }
        if (fightComp == null)
        {
            fightComp = controller.GetComponentInChildren<FightComponent>();
        }
        if (animContr == null)
        {
            animContr = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (patternDetector == null)
        {
            patternDetector = controller.GetComponentInChildren<PatternDetector>();
        }



        if (damageReceiver == null)
        {
            damageReceiver = controller.GetComponentInChildren<DamageReceiver>();
        }
        if (fightCollider == null)
        {
            fightCollider = controller.GetComponentInChildren<FightCollider>();
        }
        if (stateMachine == null)
        {
            stateMachine = controller.GetComponentInChildren<Magic.StateMachine.StateMachine>();
        }
    }





    /// <summary>
    /// Serializable pairing types, so the flag-to-data lists can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class Couple : FlagDataCouple<FlyAroundAndChargePlayerData>
    {

    }
    [System.Serializable]
    public class CustomFlagToData : FlagToDataList<FlyAroundAndChargePlayerData, Couple> { }

    /// <summary>
    /// Cleared on a flip and set again by the delayed callback in ChooseTargetPosition.
    /// </summary>
    bool canTurn=true;
    /// <summary>
    /// Horizontal sign, 1 or -1, applied to the steering vector.
    /// </summary>
    float customDir = 1;

    /// <summary>
    /// Kept between steps because the vertical intent accumulates across calls.
    /// </summary>
    Vector2 toTarget = new Vector2(0, 0);
    /// <summary>
    /// Skipped entirely while the state machine is in Stun. Otherwise it reacquires the target
    /// after an exit or when the target changes, then runs FlyAround or Charge.
    /// </summary>
    public override void CombatFixedUpdate()
    {
        if (stateMachine.IsStateActive("Stun"))
        {
            return;
        }




        if (playerDetect.CurrentTarget)
        {



            // A new or lost target starts a fresh phase: a new anchor, a duration drawn from the
            // data range, and a reset timer.
            if (lastTarget == null ||
            lastTarget.controller != playerDetect.CurrentTarget)
            {
                playerDetect.CurrentTarget.TryGetSpecificBehavior
                <ControllerMovement>(out lastTarget);
                ChooseTargetPosition();
                flyAroundDuration =
                Random.Range(allData.CurrentData.flyAroundDuration.x,
                allData.CurrentData.flyAroundDuration.y);
                flyAroudTimer = 0;
                yPlayerPos = playerDetect.CurrentTarget.transform.position.y;
            }



        }


        if (lastTarget)
        {
            if (!inCharge)
            {
                FlyAround(lastTarget);
            }
            else
            {
                Charge(lastTarget);
            }
        }

    }

    public override void CombatUpdate()
    {

    }


    /// <summary>
    /// Invokes each non-null action with this behavior, then resets the ease-in phase, the climb
    /// latch and the sprite tilt.
    /// </summary>
    public void ApplyOnHitAction()
    {
        if (allData.CurrentData.onHitActions == null)
        {
            return;
        }
        for (int i = 0; i < allData.CurrentData.onHitActions.Length; i++)
        {
            if (allData.CurrentData.onHitActions[i])
            {
                allData.CurrentData.onHitActions[i].Action(this);
            }
        }
        startTimer = new Vector2(-1.5f, 0);
        highReachedOnce = false;
        ResetOrientationOnImpact();
    }

    /// <summary>
    /// Ends a charge. Clearing lastTarget forces reacquisition, and the end trigger fires only when
    /// charge animations were played.
    /// </summary>
    public override void ExitBehaviour()
    {
        lastTarget = null;
        chargeTimer = 0;
        inCharge = false;
        if (allData.CurrentData.playSpecificAnimDuringCharge)
        {
            fightComp.animContr.SetTriggerAndReset(
                Animator.StringToHash(allData.CurrentData.endAnimTrigger),
                Time.fixedDeltaTime * 2f);
        }
        ResetOrientationOnImpact();
    }
}
/// <summary>
/// Tuning for the behavior above; Vector2 ranges go to Random.Range with x as the minimum and y as
/// the maximum.
/// </summary>
public class FlyAroundAndChargePlayerData : GameData
{
    public Vector2 flyAroundDuration = new Vector2(0, 5);
    public float overrideSpeedX = -1;
    public float overrideSpeedY = -1;
    public Vector2 changeTargetEvery = new Vector2(2f, 3f);
    [Tooltip("Value the Crow will go from the ground to fly during combat.")]
    public float flyHight = 5;
    /// <summary>
    /// Extra vertical slack above flyHight before the enemy steers back down.
    /// </summary>
    public float maxFlyHight = 1.5f;

    [Tooltip("Additional high value the crow can move (with the sin(x) like movement) during combat")]
    public float amplitudeCoef = 2;
    [Tooltip("Value higher the sin(x) like movement of the crow. The up and down movement will be faster")]
    public float intervalRepetitionSpeed = 4;
    public float maxFlyingTimeBeforeAttacking = 8;
    public float refreshPlayerPositionRate = 0.5f;

    [Tooltip("Distance where the enemy detect the ceiling (stop at y distance of the ceiling)")]
    public float maxCeilingDistance = 0.5f;


    public float ChargeDamage = 1;
    public AnimationCurve chargeSpeedRatio;
    [Range(0, 20), Tooltip("The minimum distance on X axis to allow the crow to charge. Can be concidered as a minimum angle to charge.")]
    public float minXDistanceToCharge = 2f;

    public float beginMChargeOffsetTime = 0.1f;
    public float timeBeforeChargeImpulsion = 0.5f;
    public float movementBeforeChargeDistanceMultiplier = 1f;

    public float chargeOverrideSpeedX = -1;
    public float chargeOverrideSpeedY = -1;

    public float chargeSpeedRatioDuration = 1;
    /// <summary>
    /// Stop radius around the target; Charge compares against its square.
    /// </summary>
    public float chargeMinDistToTarget = 0.25f;

    [Space]

    public bool interuptPreparationOnHit;
    public bool interuptChargeOnHit;

    [Space()]
    public bool cantChargeUp = true;
    public float chargeMinVerticalDir = 0.3f;

    public bool stopAtTargetLastPos = true;

    [Space()]
    public GameAction[] onHitActions;
    public bool playSpecificAnimDuringCharge;
    public string chargeVisualAnimationStateName = "Missing Name";
    public string chargeColsAnimationStateName = "Missing Name";
    public string endAnimTrigger = "Missing Trigger";

}
