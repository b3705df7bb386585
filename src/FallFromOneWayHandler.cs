/*
 * Lets a grounded player drop through a one-way platform. IsTryingToFall reads the held-down
 * input, and TryToFallFromOneWay checks the attack state, probes three blocks under the feet and
 * picks the nearest one-way collider. It then either drops at once or first slides the player
 * sideways over the platform with a coroutine. Dropping excludes that collider from ground checks
 * for the fall duration. isFallingDown blocks a second attempt until 0.1 s after the drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.ObjectMiscEngine;
using Magic.RoomEditor;
using Sirenix.OdinInspector;
using UnityEngine;
using Game;

public class FallFromOneWayHandler : MagicBehavior
{
    public FallFromOneWayHandlerData data;

    public GroundCheck groundCheck;
    public UturnHandler uTurn;
    public PatternDetector pattern;
    public GenericInputHandler inputHandler;
    public GroundControllerMovementClassic groundMovement;
    public PlayerMeleeFightComponent playerMeleeFight;
    
    /// <summary>
    /// Set when a drop begins and cleared on each failure path, or 0.1 s after the drop treatment.
    /// While it is set, IsTryingToFall returns false.
    /// </summary>
    private bool isFallingDown = false;
    /// <summary>
    /// Chosen by TryToFallFromOneWay and read by IsPositionBoundsOutOfOneWay and
    /// FallFromOneWayTreatment.
    /// </summary>
    private Collider2D closestOneWay = null;

    /// <summary>
    /// Requires held down input, the unlocked ability, a vertical axis past −0.7 (past +0.7 when
    /// the INVERSY rule is active), ground under the player and no drop already running.
    /// </summary>
    public bool IsTryingToFall
    {
        get
        {
            if (inputHandler.GetInputValue((int) GenericInputHandler.InputType.DownOrHold) &&
                GlobalAbilitySet<UnrulyAbilitySet>.IsAbilityAvailable((int)UnrulyAbilitySet.FallFromOneWay) &&
                (SingletonNoEdit<SpecialRules>.singleton.IsRuleActive(SpecialRules.RuleType.INVERSY) ?
                    inputHandler.GenericData.Vertical > 0.7f : inputHandler.GenericData.Vertical < -0.7f) &&
                                      groundMovement.GetIsGrounded() && !isFallingDown)
            {
                return true;
            }
            return false;
        }
    }

    public bool TryToFallFromOneWay()
    {
        // A charge attack always blocks the drop.
        if (playerMeleeFight.IsInChargeAtk)
            return false;
        // While attacking with pending vertical movement above −100, the attack must allow a
        // DOWNJUMP cancel. It is then stopped and its buffered input cleared; otherwise no drop
        // happens.
        if (playerMeleeFight.IsInAtk && groundMovement.NextMovementToAdd.y > -100)
        {
            if (playerMeleeFight.CanCancelAttack(ClassicFightComponent.CancelType.DOWNJUMP))
            {
                playerMeleeFight.inputBuffer.ClearBuffer();
                playerMeleeFight.StopAllAttacks();
            }
            else
            {
                return false;
            }
        }
        
        // Three probes one unit below the feet: the bottom point, plus front and back points
        // pushed outward by detectionTolerance.
        Vector2 closestBlocPos = (Vector2)groundMovement.GetControllerBottom() + Vector2.down;
        Vector2 closestBlocFrontPos =  GetFrontPosDetection();
        Vector2 closestBlocBackPos = GetBackPosDetection();

        RoomData roomData = RoomHandler.GetRoomFromPosition(closestBlocPos);
        
        bool oneWayGetFrontIfNotMiddle = pattern.IsBlocOnewayUnique(closestBlocPos, roomData);
        bool oneWayGetFrontTolerance = pattern.IsBlocOnewayUnique(closestBlocBackPos, roomData);
        bool oneWayGetFrontToleranceBis = pattern.IsBlocOnewayUnique(closestBlocFrontPos, roomData);

        // A unique one-way block under any one of the three probes is enough to try dropping.
        bool hasOnlyOneWay = oneWayGetFrontIfNotMiddle || oneWayGetFrontToleranceBis || oneWayGetFrontTolerance;
        
        if (hasOnlyOneWay)
        {
            isFallingDown = true;
            
            closestOneWay = null;
            float closestDistance = float.MaxValue;

            // Picks the one-way-tagged ground collider whose bounds centre is nearest the
            // controller's centre bottom.
            foreach ( var coll in groundCheck.GetAllColliders() )
            {
                if (coll.col.CompareTag("OneWay"))
                {
                    float distCurr = Vector2.Distance(groundMovement.GetControllerCenterBottom(), coll.col.bounds.center);
                    if ( distCurr < closestDistance )
                    {
                        closestDistance = distCurr;
                        closestOneWay = coll.col;
                    }
                }
            }

            //Fallback: if the new collider is not found yet, just grab a valid OneWay to use
            if (closestOneWay == null && groundCheck.oneWayCol.allPlatforms.Count > 0)
            {
                closestOneWay = groundCheck.oneWayCol.allPlatforms[0].col;
            }

            // With no collider found, a retry shifts the player by translateByFrame and tries
            // again. It goes right if the front probe saw a one-way and lies right of the bottom
            // probe, or failing that if the back probe saw one and lies to its right.
            if (closestOneWay == null)
            {
                StopAllCoroutines();
                StartCoroutine(WaitToCollWithOneWay(oneWayGetFrontToleranceBis ? closestBlocFrontPos.x > closestBlocPos.x :
                                                    oneWayGetFrontTolerance && closestBlocBackPos.x > closestBlocPos.x));
                
                isFallingDown = false;
                return false;
            }

            bool hasToBeTranslated = false;
            bool shouldMoveRight = false;
            // If ground lies past the platform's edge under a probe, the player slides first and
            // drops afterwards.
            IsPositionBoundsOutOfOneWay(closestBlocBackPos, closestBlocFrontPos, out hasToBeTranslated, out shouldMoveRight);

            if (hasToBeTranslated)
            {
                StopAllCoroutines();
                StartCoroutine(MoveUntilOnOneWay(shouldMoveRight));
            }
            else
            {
                FallFromOneWayTreatment();
            }

            // True also when the drop is deferred to the sliding coroutine.
            return true;
        }
        
        isFallingDown = false;
        return false;
    }

    /// <summary>
    /// Waits for the end of the frame, shifts once, then reruns the full attempt, which can start
    /// this retry again.
    /// </summary>
    private IEnumerator WaitToCollWithOneWay(bool right)
    {
        yield return new WaitForEndOfFrame();
        
        groundMovement.Translate((right ? Vector2.right : Vector2.left) * data.translateByFrame);
        TryToFallFromOneWay();
    }

    /// <summary>
    /// The direction passed in is overwritten by a fresh bounds check. The player moves
    /// translateByFrame each frame until no probe is out of the platform, then drops.
    /// </summary>
    private IEnumerator MoveUntilOnOneWay(bool moveRight)
    {
        bool boundsIsOutOfOneWay = true;
        Vector2 closestBlocFrontPos = GetFrontPosDetection();
        Vector2 closestBlocBackPos = GetBackPosDetection();
        IsPositionBoundsOutOfOneWay(closestBlocBackPos, closestBlocFrontPos, out boundsIsOutOfOneWay, out moveRight);
        
        while(boundsIsOutOfOneWay)
        {
            groundMovement.Translate((moveRight ? Vector2.right : Vector2.left) * data.translateByFrame);
            yield return null;
            closestBlocFrontPos = GetFrontPosDetection();
            closestBlocBackPos = GetBackPosDetection();
            boundsIsOutOfOneWay = false;
            IsPositionBoundsOutOfOneWay(closestBlocBackPos, closestBlocFrontPos, out boundsIsOutOfOneWay, out moveRight);

        }
        FallFromOneWayTreatment();
    }

    private void FallFromOneWayTreatment()
    {
        if ( closestOneWay != null ) //Failsafe for when a OneWay is somehow *not* found
        {
            groundCheck.ExcludeList.Add( closestOneWay );
            // Ignores the platform for the ground data's fallDuration and clears the grounded
            // animation flag. After 0.1 s it resends the grounded state and allows new attempts.
            groundCheck.oneWayCol.ForceIgnore( closestOneWay, groundMovement.allGroundData.CurrentData.fallDuration );
            groundMovement.anim.SetBool( AnimToHashCode.isGrounded, false );
            MagicUtility.RunAfter( () =>
            {
                groundCheck.SendIsGrounded();
                isFallingDown = false;
            }, 0.1f );

            // Starts the configured fall animation unless layer 0 is already in the "Falling"
            // state.
            if ( !groundMovement.anim.Animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Falling" ) )
            {
                groundMovement.anim.PlayAnim( groundMovement.allGroundData.CurrentData.nameAnim, 0 );
            }
        }
    }

    /// <summary>
    /// Decides whether the probes still overhang ground beyond the platform. When facing right the
    /// back probe is the left one; when facing left the front probe is. Example: platform x 2..6,
    /// facing right, back probe at 1.8 over ground, so slide right.
    /// </summary>
    private void IsPositionBoundsOutOfOneWay(Vector2 backPos, Vector2 frontPos, out bool boundsOutOfOneWay, out bool shouldMoveRight)
    {
        boundsOutOfOneWay = false;
        shouldMoveRight = false;
        // We only check ground to being to offset the object a bit.
        // This is because when the object isn't standing roughly on the middle of the one-way platform
        // It might still find that there could be a platform that with it's full dimension totally
        // encapsulate the player in the middle which will made it not able to fall, in which case
        // we need the object to move until it is roughly at the center.
        if (uTurn.GetSpriteDirection() >= 0) // Right
        {
            if (backPos.x <= closestOneWay.bounds.min.x && pattern.IsBlocGround(backPos))
            {
                boundsOutOfOneWay = true;
                shouldMoveRight = true;
                return;
            }
            else if (frontPos.x >= closestOneWay.bounds.max.x && pattern.IsBlocGround(frontPos))
            {
                boundsOutOfOneWay = true;
                shouldMoveRight = false;
                return;
            }
        }
        else // Left
        {
            if (frontPos.x <= closestOneWay.bounds.min.x && pattern.IsBlocGround(frontPos))
            {
                boundsOutOfOneWay = true;
                shouldMoveRight = true;
                return;
            }
            else if (backPos.x >= closestOneWay.bounds.max.x && pattern.IsBlocGround(backPos))
            {
                boundsOutOfOneWay = true;
                shouldMoveRight = false;
                return;
            }
        }
    }

    /// <summary>
    /// One unit below the back foot, pushed a further detectionTolerance away from the facing.
    /// Example: facing right with 0.2 shifts it 0.2 to the left.
    /// </summary>
    private Vector2 GetBackPosDetection()
    {
        return (Vector2)groundMovement.GetControllerBottomBack(uTurn) + Vector2.down -
               Vector2.right * (uTurn.GetSpriteDirection() >= 0 ? data.detectionTolerance : -1f * data.detectionTolerance);
    }

    /// <summary>
    /// Mirror of the back probe: pushed detectionTolerance further toward the facing.
    /// </summary>
    private Vector2 GetFrontPosDetection()
    {
        return (Vector2)groundMovement.GetControllerBottomFront(uTurn) + Vector2.down +
               Vector2.right * (uTurn.GetSpriteDirection() >= 0 ? data.detectionTolerance : -1f * data.detectionTolerance);
    }
    
    /// <summary>
    /// Fills each reference left unset by searching every child under this object's root transform.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (inputHandler == null)
            inputHandler = transform.root.GetComponentInChildren<GenericInputHandler>();
        if (groundMovement == null)
            groundMovement = transform.root.GetComponentInChildren<GroundControllerMovementClassic>();
        if (groundCheck == null)
            groundCheck = transform.root.GetComponentInChildren<GroundCheck>();
        if (pattern == null)
            pattern = transform.root.GetComponentInChildren<PatternDetector>();
        if (uTurn == null)
            uTurn = transform.root.GetComponentInChildren<UturnHandler>();
        if (playerMeleeFight == null)
            playerMeleeFight = transform.root.GetComponentInChildren<PlayerMeleeFightComponent>();
    }
}

[System.Serializable]
public class FallFromOneWayHandlerData : GameData
{
    /// <summary>
    /// Extra outward offset of the front and back probes beyond the feet.
    /// </summary>
    public float detectionTolerance = 0.2f;
    /// <summary>
    /// Distance the player is translated per retry or per frame of sliding.
    /// </summary>
    public float translateByFrame = 10;
}
