/*
 * Steers a flying enemy around the first spawned player, hovering at a random horizontal and
 * vertical offset and switching sides over time. CombatFixedUpdate, skipped while stunned or when
 * canMove is false, keeps lastTarget matched to the detector's current target and calls FlyAround
 * each fixed step. FlyAround builds a target point from the player's position, a remembered ground
 * height under the player, the random offsets and a temporary stuck offset. It then moves toward
 * that point through GoToTarget. All tuning comes from allData.CurrentData, which SetThisFlags
 * selects from flags.
 */
using Magic;
using Magic.EnumHelpers;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FlyAroundPlayerHandler : CombatBehavior, IFlagable
{

    public FlyControllerMovement move;
    public UturnHandler uturn;
    public PlayerDetectorBehavior playerDetect;
    public PatternDetector patternDetector;
    public Magic.StateMachine.StateMachine stateMachine;

    // ------------------------------
    // FLAGDATA THINGS
    // ------------------------------

    [Serializable]
    public class Couple : FlagDataCouple<FlyAroundPlayerData>
    {
        // Can be used to add specificities
    }

    [Serializable]
    public class CustomFlagToData : FlagToDataList<FlyAroundPlayerData, Couple>
    {
        // Can be used to add specificities
    }
    /// <summary>
    /// Holds per-flag data sets; CurrentData is whichever set the last SetThisFlags call selected.
    /// </summary>
    public CustomFlagToData allData = new CustomFlagToData();

    // ------------------------------
    // USER SHARED VARIABLES
    // ------------------------------
    public bool canMove = true;

    // ------------------------------
    // INNER VARIABLES
    // ------------------------------

    private ControllerMovement lastTarget;


    private Vector2 targetPosition;
    private Vector2 playerPosition;

    /// <summary>
    /// Side of the player to hover on, -1 or 1, flipped by ChangeTargetSign.
    /// </summary>
    private float lastSignXPosition = 1;
    /// <summary>
    /// Seconds since the side last changed, compared with changeTargetEvery.
    /// </summary>
    private float lastChangeTarget;
    private float yOffset;
    private float yTargetRandomOffset;
    private float xTargetRandomOffset;

    /// <summary>
    /// Player ground height, updated only while the player has ground under it and no roof above,
    /// so the hover point does not follow the player while airborne.
    /// </summary>
    private float yGroundUnderPlayer;

    private float stuckTimeCount;
    private float stuckTimer = .5f;
    /// <summary>
    /// Downward shift in whole units, applied while a wall blocks the way.
    /// </summary>
    private float tempStuckYOffset;

    private void OnEnable()
    {
        // Starts with a rolled height; the horizontal offset stays 0 until ChangeTargetSign first
        // runs.
        yTargetRandomOffset = UnityEngine.Random.Range(allData.CurrentData.distYFromTarget.x, allData.CurrentData.distYFromTarget.y);
        yOffset = yTargetRandomOffset;
        canMove = true;
    }

    public void SetThisFlags(List<Flag> flags)
    {
        allData.RefreshCurrentDataFromFlags(flags);
    }


    public void FlyAround(ControllerMovement target)
    {
        if (PlayerSpawner.GetFirstPlayer() == null)
        {
            return;
        }

        // The target argument is only compared with lastTarget; every position here comes from the
        // first spawned player.
        if (target != lastTarget)
        {
            lastTarget = target;
            ChangeTargetSign();
        }

        if (PlayerSpawner.GetFirstPlayer().movementHandler != null)
        {
            playerPosition = PlayerSpawner.GetFirstPlayer().movementHandler.GetControllerCenter();
        }

        //if player grounded and no roof
        if (patternDetector.CheckGroundUnderWithDistance(patternDetector.room.myRoom.WorldToCell(playerPosition), 1, .5f)
            && !patternDetector.IsHeadHittingRoof(.3f))
        {
            yGroundUnderPlayer = playerPosition.y;
        }
        else
        {
            // Falls back to the player's current height when no grounded height has been recorded
            // yet.
            if (yGroundUnderPlayer == 0)
            {
                yGroundUnderPlayer = playerPosition.y;
            }
        }

        //adapt Height to Ground_Roof
        float distFromGround = patternDetector.GetDistanceFromGround(patternDetector.room.myRoom.WorldToCell(playerPosition));

        // Close to the ground, the flyer hovers at half the measured distance; for example, offset
        // 4 and distance 2 give yOffset 1. A distance of 0 is treated as no reading.
        if (distFromGround < yTargetRandomOffset && distFromGround != 0)
        {
            yOffset = distFromGround * .5f;
        }
        else
        {
            yOffset = yTargetRandomOffset;
        }

        if (patternDetector.IsHeadHittingRoof(.3f))
        {
            // Under a roof, the offset becomes the flyer's current height relative to the player.
            yOffset = (controller.transform.position.y - playerPosition.y);
        }

        //set Target
        targetPosition = new Vector2(playerPosition.x + lastSignXPosition * xTargetRandomOffset, yGroundUnderPlayer + yOffset + tempStuckYOffset);

        //stuck handling
        if (patternDetector.HasWallInFront(true))
        {
            // Each 0.5 s spent against a wall lowers the target by 1 unit, so 1.1 s blocked gives
            // -2. Clearing the wall resets both values.
            stuckTimeCount += Time.fixedDeltaTime;

            if (stuckTimeCount > stuckTimer)
            {
                tempStuckYOffset-=1;
                stuckTimeCount = 0;
            }
        }
        else
        {
            stuckTimeCount = 0;
            tempStuckYOffset = 0;
        }


        // Only the normalized heading reaches GoToTarget; speed comes from the override values.
        Vector2 toTargetDir = targetPosition - (Vector2)move.GetControllerCenter();
        GoToTarget(toTargetDir.normalized);

        // The side flips after changeTargetEvery seconds, when within 0.5 units of the target
        // point, or whenever a wall is ahead.
        if (lastChangeTarget > allData.CurrentData.changeTargetEvery || Vector2.Distance(targetPosition,move.GetControllerCenter())<.5f || (patternDetector.HasWallInFront(true)))
        {
            ChangeTargetSign();
            lastChangeTarget = 0;
        }
        else
        {
            lastChangeTarget += Time.fixedDeltaTime;
        }
    }

    private void ChangeTargetSign()
    {
        // Flipping also rerolls both offsets from the min/max ranges in the current data.
        lastSignXPosition *= -1;
        yTargetRandomOffset = UnityEngine.Random.Range(allData.CurrentData.distYFromTarget.x, allData.CurrentData.distYFromTarget.y);
        xTargetRandomOffset = UnityEngine.Random.Range(allData.CurrentData.distXFromTarget.x, allData.CurrentData.distXFromTarget.y);
    }

    private void GoToTarget(Vector2 toTarget)
    {
        move.NormalMovement(toTarget.x, toTarget.y, allData.CurrentData.overrideSpeedX, allData.CurrentData.overrideSpeedY);
        // Turns the mesh to match the movement direction.
        uturn.MeshDirectionChoose(toTarget.x, toTarget.y, 1, false, false);
    }

    /// <summary>
    /// Fills only unassigned references from the controller's children.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (this.move==null)
        {
            this.move = controller.GetComponentInChildren<FlyControllerMovement>();
        }
        if (this.uturn==null)
        {
            this.uturn = controller.GetComponentInChildren<UturnHandler>();
        }
        if (this.playerDetect == null)
        {
            this.playerDetect = controller.GetComponentInChildren<PlayerDetectorBehavior>();
        }
        if (this.patternDetector == null)
        {
            this.patternDetector = controller.GetComponentInChildren<PatternDetector>();
        }
        if (this.stateMachine == null)
        {
            this.stateMachine = controller.GetComponentInChildren<Magic.StateMachine.StateMachine>();
        }
    }


    public override void CombatFixedUpdate()
    {
        if (stateMachine.IsStateActive("Stun") || !canMove)
        {
            return;
        }
        if (playerDetect.CurrentTarget)
        {
            // Re-resolves the movement component only when the detected target changes.
            if ((lastTarget == null) || (lastTarget.controller != playerDetect.CurrentTarget))
            {
                playerDetect.CurrentTarget.TryGetSpecificBehavior(out lastTarget);
            }
        }
        if (lastTarget)
        {
            FlyAround(lastTarget);
        }
    }
    public override void CombatUpdate()
    {
        
        
    }

    public override void ExitBehaviour()
    {
        
    }

    public override bool CanChoose()
    {
        // Always reports that this behaviour cannot be chosen.
        return false;
    }
}
