/*
 * Moves a controller during an attack as MovementAttackData sets: by replaying the animated magic
 * box's local motion, by sampling two animation curves, or by travelling toward a resolved target.
 * OnAtkStart creates a MovementValues entry for the data, adds a gravity modifier and records the
 * begin position, first target and first direction. OnAtkFixedUpdate then runs the chosen
 * movement, the gravity curve and the optional stop check each physics step, and OnAtkExit
 * restores gravity, rotation, inertia and move type before removing the entry. Every fixed-update
 * helper reads that entry, so OnAtkStart must run first for the same data object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Magic.Helpers;
public class MovementAttackData : AttackSubBehaviorData
{
    public enum MovementType
    {
        MagicBox,
        Curve,
        ToTarget,
    }
    public enum OffsetType
    {
        FromBeginPos,
        FromTargetPos
    }
    public enum TargetType
    {
        Name,
        Category,
        Player,
        BestTarget,
        LockTarget
    }
    //---------general----------
    [Tooltip("Will follow magicbox move in anim")]
    public bool attackDoMovement;
    public override int uniqueID => 0;
    public override Type neededBehavior => typeof(MovementAttackBehavior);
    //----------Movement data----------
    public MovementType movementType;
    /// <summary>
    /// Measures the controller from its center rather than its bottom, for the begin position, the
    /// current position in ToTarget movement and the offset direction.
    /// </summary>
    public bool takeCurrentPosAsCenter;
    //curve
    public AnimationCurve horizontalMove;
    public AnimationCurve verticalMove;
    /// <summary>
    /// Scales the curve samples; the curves are read at atkTime / duration, so from 0 to 1 across
    /// the attack.
    /// </summary>
    public float horizontalSpeed=1;
    public float verticalSpeed=1;
    //Toward target
    public bool dissociateAxisSpeed;
    public bool moveOnXAxis=true;
    public bool moveOnYAxis=true;
    public float travelSpeed = 5;
    public float travelSpeedY = 5;
    public AnimationCurve travelSpeedCurve = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve travelSpeedCurveY = AnimationCurve.Linear(0, 1, 1, 1);
    /// <summary>
    /// When false, the X speed is applied as is, without the direction's sign or size.
    /// </summary>
    public bool multiplySpeedByDirection = true;
    public bool multiplySpeedByDirectionY = true;
    /// <summary>
    /// Re-resolves the target every physics step and keeps moving even when the direction changes.
    /// </summary>
    public bool followTarget;
    public bool rotateToTarget = true;
    public bool useOffset;
    public OffsetType offsetType;
    public float offset;
    public bool takeTargetPosAsCenter;
    public TargetType targetType;
    public string target;
    public bool currentRoom = true;
    /// <summary>
    /// Only read by the Category target type.
    /// </summary>
    public bool randomTarget;
    public bool stopAttackWhenReachTarget;
    /// <summary>
    /// Compared with the distance from the controller's transform position, not the center or
    /// bottom used for movement.
    /// </summary>
    public float epsilonToStop = 0.1f;
    //----------Gravity----------- 
    public bool useCurve;
    public float gravityRatioDuringAttack = 1f;
    public AnimationCurve gravityCurveRatioDuringAttack = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
}
public class MovementAttackBehavior : GenericAttackBehavior
{
    /// <summary>
    /// Per-run state for one data object, created in OnAtkStart and dropped in OnAtkExit.
    /// </summary>
    public class MovementValues
    {
        public GenericGravityHandler.GravityModifier gravMod = null;
        /// <summary>
        /// Starts at zero, so the first MagicBox step moves by the magic box's whole local offset.
        /// </summary>
        public Vector2 lastMagicBoxLocPos = Vector2.zero;
        public Vector2 beginPosition = Vector2.zero;
        public Vector2 targetPosition = Vector2.zero;
        /// <summary>
        /// Axis-masked direction of the last applied ToTarget step, used to notice a change of
        /// direction.
        /// </summary>
        public Vector2 lastDirection = Vector2.zero;
        public ControllerMovement.MoveType prevMoveType;
        /// <summary>
        /// Kept for OnAtkExit to remove the modifier by ratio when no modifier object exists.
        /// </summary>
        public float lastGravityRatio;
    }
    public BaseControllerMovement mov;
    public UturnHandler uturn;
    public FightComponent fightComp;
    public RoomChangeDetector roomDetector;
    public GenericGravityHandler grav;
    /// <summary>
    /// Keyed by data, so two attacks using the same data object cannot run at once: Dictionary.Add
    /// throws on the second.
    /// </summary>
    private Dictionary<MovementAttackData, MovementValues> movementValuesByData = new Dictionary<MovementAttackData, MovementValues>();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (this.mov == null) this.mov = this.controller.transform.GetComponentInChildren<BaseControllerMovement>();
        if (this.uturn == null) this.uturn = this.controller.transform.GetComponentInChildren<UturnHandler>();
        if (this.grav == null) this.grav = this.controller.transform.GetComponentInChildren<GenericGravityHandler>();
        if (this.fightComp == null) this.fightComp = this.controller.transform.GetComponentInChildren<FightComponent>();
        if (this.roomDetector == null) this.roomDetector = this.controller.transform.GetComponentInChildren<RoomChangeDetector>();
    }
    public override void OnAtkStart(AttackSubBehaviorData data, Attack atk)
    {
        MovementAttackData datas = data as MovementAttackData;
        MovementValues values = new MovementValues();
        // Must come before GetTargetPosition below, which reads this entry.
        this.movementValuesByData.Add(datas, values);
        if (this.grav)
        {
            // With a curve, the modifier starts at the curve's value at time 0 and
            // GravityFixedUpdate updates it afterwards.
            values.gravMod = this.grav.AddGravityModifier(datas.useCurve ? datas.gravityCurveRatioDuringAttack.Evaluate(0) : datas.gravityRatioDuringAttack);
        }
        if (this.mov && datas.attackDoMovement)
        {
            // Inertia is off for the whole attack; MagicBox movement also switches to velocity
            // moves, saving the previous type for OnAtkExit.
            this.mov.IntertiaActive = false;
            if(datas.movementType == MovementAttackData.MovementType.MagicBox)
            {
                values.prevMoveType = this.mov.CurrentMoveType;
                this.mov.CurrentMoveType = ControllerMovement.MoveType.Velocity;
            }
            // Without movement enabled, beginPosition stays zero, which is then also the origin of
            // the first ToTarget direction and of FromBeginPos offsets.
            values.beginPosition = datas.takeCurrentPosAsCenter ? this.mov.GetControllerCenter() : this.mov.GetControllerBottom();
        }
        if (datas.movementType == MovementAttackData.MovementType.ToTarget)
        {
            values.targetPosition = this.GetTargetPosition(datas);
            Vector2 toTarget = (values.targetPosition - values.beginPosition).normalized;
            // Seeds the same-direction check in ToTargetMovementFixedUpdate.
            values.lastDirection = this.AxisDirection(datas, toTarget);
            if (datas.rotateToTarget)
            {
                this.RotateToTargetDirection(toTarget);
            }
        }

    }
    public override void OnAtkExit(AttackSubBehaviorData data, Flag f)
    {
        MovementAttackData datas = data as MovementAttackData;
        MovementValues values = this.movementValuesByData[datas];
        if(this.grav)
        {
            // Without a kept modifier object, removal goes by ratio value: the last sampled curve
            // ratio or the constant ratio.
            if (values.gravMod == null)
            {
                this.grav.RemoveGravityModifier(datas.useCurve ? values.lastGravityRatio : datas.gravityRatioDuringAttack);
            }
            else
            {
                this.grav.RemoveGravityModifier(values.gravMod);
                values.gravMod = null;
            }
        }
        values.lastMagicBoxLocPos = Vector2.zero;
        values.targetPosition = Vector2.zero;
        values.beginPosition = Vector2.zero;
        // Rotation is reset whenever rotateToTarget is set, for any movement type.
        if (datas.rotateToTarget)
        {
            this.RotateToNeutral();
        }
        if (this.mov && datas.attackDoMovement)
        {
            this.mov.IntertiaActive = true;
            if (datas.movementType == MovementAttackData.MovementType.MagicBox)
            {
                this.mov.CurrentMoveType = values.prevMoveType;
            }
        }
        this.movementValuesByData.Remove(datas);
    }
    public override void OnAtkFixedUpdate(float atkTime, float duration,AttackSubBehaviorData data)
    {
        MovementAttackData datas = data as MovementAttackData;
        if (datas.attackDoMovement)
        {
            // MagicBox movement needs a magic box on the fight component, or nothing moves.
            // Gravity and the stop check run even when attackDoMovement is false.
            if (datas.movementType == MovementAttackData.MovementType.MagicBox && this.fightComp.magicBox)
            {
                this.MagicBoxMovementFixedUpdate(datas);
            }
            else if (datas.movementType == MovementAttackData.MovementType.Curve)
            {
                this.CurveMovementFixedUpdate(datas, atkTime, duration);
            }
            else if (datas.movementType == MovementAttackData.MovementType.ToTarget)
            {
                this.ToTargetMovementFixedUpdate(datas, atkTime, duration);
            }
        }
        this.GravityFixedUpdate(datas, atkTime, duration);
        this.CheckStop(datas);
    }

    private void MagicBoxMovementFixedUpdate(MovementAttackData data)
    {
        MovementValues values = this.movementValuesByData[data];
        // Moves by the magic box's local change since the last step. With local x going from 0.2
        // to 0.5, sprite direction -1 and x scale -2, the step is 0.3 * -1 * 2 = -0.6; the scale's
        // sign is dropped so facing comes only from the sprite direction.
        Vector2 currentMagicBoxLocalPos = fightComp.magicBox.localPosition;
        Vector2 direction = currentMagicBoxLocalPos - values.lastMagicBoxLocPos;
        direction.x *= uturn.GetSpriteDirection();
        direction.Scale(new Vector2(Mathf.Abs(this.fightComp.magicBox.lossyScale.x), this.fightComp.magicBox.lossyScale.y));
        this.mov.AddInstantMovement(direction);
        values.lastMagicBoxLocPos = currentMagicBoxLocalPos;
    }
    private void CurveMovementFixedUpdate(MovementAttackData data,float atkTime, float atkDuration)
    {
        // Horizontal motion is mirrored by facing and vertical motion is not; at atkTime 0.25 of a
        // 0.5 duration both curves are read at 0.5.
        float horizontalMov = this.uturn.GetSpriteDirection() * data.horizontalMove.Evaluate(atkTime /atkDuration) * data.horizontalSpeed;
        float verticalMov = data.verticalMove.Evaluate(atkTime / atkDuration)*data.verticalSpeed;
        this.mov.AddMovement(new Vector2(horizontalMov, verticalMov));
    }
    private void ToTargetMovementFixedUpdate(MovementAttackData data, float atkTime, float atkDuration)
    {
        MovementValues values = this.movementValuesByData[data];
        // Read fresh each step, so the controller's own motion changes the direction.
        Vector2 currPosition = data.takeCurrentPosAsCenter ? this.mov.GetControllerCenter() : this.mov.GetControllerBottom();
        if (data.followTarget)
        {
            values.targetPosition = this.GetTargetPosition(data);
        }
        // Exactly at the target, Unity's normalized gives zero, and the length check below then
        // skips movement.
        Vector2 direction = (values.targetPosition - currPosition).normalized;
        if (data.rotateToTarget)
        {
            this.RotateToTargetDirection(direction);
        }
        // Without followTarget, movement goes on only while the direction to the fixed target, on
        // the moving axes, stays the same. After an overshoot or any sideways push, movement stops
        // for the rest of the attack.
        direction = this.AxisDirection(data, direction);
        if (data.followTarget || values.lastDirection == direction)
        {
            if (direction.magnitude > 0.01f)
            {
                float verticalMov;
                float horizontalMov = data.travelSpeedCurve.Evaluate(atkTime / atkDuration) * data.travelSpeed;
                if (data.dissociateAxisSpeed)
                {
                    verticalMov = data.travelSpeedCurveY.Evaluate(atkTime / atkDuration) * data.travelSpeedY;
                }
                else
                {
                    verticalMov = horizontalMov;
                }
                // With direction (0.6, 0.8), travelSpeed 5, curve value 1 and shared speeds, the
                // movement is (3, 4).
                Vector2 movement = new Vector2(horizontalMov * (data.multiplySpeedByDirection ? direction.x : 1), verticalMov * (!data.dissociateAxisSpeed || data.multiplySpeedByDirectionY ? direction.y : 1));
                this.mov.AddMovement(movement);
                // Updated only when a step is applied.
                values.lastDirection = direction;
            }
        }
    }
    private void GravityFixedUpdate(MovementAttackData data, float atkTime, float atkDuration)
    {
        if (data.useCurve)
        {
            MovementValues values = this.movementValuesByData[data];
            // The sampled ratio is kept even without a modifier, for the removal in OnAtkExit.
            values.lastGravityRatio = data.gravityCurveRatioDuringAttack.Evaluate(atkTime / atkDuration);
            if (values.gravMod != null)
            {
                values.gravMod.ratio = values.lastGravityRatio;
            }
        }
    }

    /// <summary>
    /// Resolves the target position by target type and returns zero when nothing is found, logging
    /// an error for a missing Category or Name target, TargetingHandler or EnemyShootTargetManager.
    /// </summary>
    private Vector2 GetTargetPosition(MovementAttackData data)
    {
        MovementValues values = this.movementValuesByData[data];
        Vector2 targetPos = Vector2.zero;
        switch (data.targetType)
        {
            case MovementAttackData.TargetType.Player:
                BaseControllerMovement playerMov = null;
                if (PlayerSpawner.AtLeastOneSpawnedPlayer())
                {
                    PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<BaseControllerMovement>(out playerMov);
                    targetPos = data.takeTargetPosAsCenter ? playerMov.GetControllerCenter() : playerMov.GetControllerBottom();
                }
                break;
            case MovementAttackData.TargetType.Category:
                InGamePositionTarget target = data.randomTarget? SingletonMagic<InGamePositionTargetManager>.singleton.GetRandomTargetByCategory(data.target, data.currentRoom,this.roomDetector.myRoom) : SingletonMagic<InGamePositionTargetManager>.singleton.GetTargetByCategory(data.target, data.currentRoom, this.roomDetector.myRoom);
                if (target)
                {
                    targetPos = target.transform.position;
                }
                else
                {
                    MagicDebug.DebugLogError("MovementAttackBehavior : Can't find a target in " + data.target +" category !", data);
                }
                break;
            case MovementAttackData.TargetType.Name:
                InGamePositionTarget target2 = SingletonMagic<InGamePositionTargetManager>.singleton.GetTargetByName(data.target, data.currentRoom, this.roomDetector.myRoom);
                if (target2)
                {
                    targetPos = target2.transform.position;
                }
                else
                {
                    MagicDebug.DebugLogError("MovementAttackBehavior : Can't find a target with " + data.target + " name : ", data);
                }
                break;
            case MovementAttackData.TargetType.BestTarget:
                TargetingHandler targetingHandler = null;
                if(this.controller.TryGetSpecificBehavior<TargetingHandler>(out targetingHandler))
                {
                    if (targetingHandler.BestTarget.objectTarget)
                    {
                        targetPos = targetingHandler.BestTarget.GetTargetCenter();
                    }
                }
                else
                {
                    MagicDebug.DebugLogError("MovementAttackBehavior : Can't find TargetingHandler in controller !", data);
                }
                break;
            case MovementAttackData.TargetType.LockTarget:
                EnemyShootTargetManager shootTargetManager = null;
                if (this.controller.TryGetSpecificBehavior<EnemyShootTargetManager>(out shootTargetManager))
                {
                    targetPos = shootTargetManager.GetLastSavePositionOfNearestPlayer();
                }
                else
                {
                    MagicDebug.DebugLogError("MovementAttackBehavior : Can't find EnemyShootTargetManager in controller !", data);
                }
                break;
            default:
                MagicDebug.DebugLogError("MovementAttackBehavior : Can't evaluate Target type in this data !", data);
                break;
        }
        if (data.useOffset)
        {
            // Offsets are measured along the direction from the controller's current position, not
            // the begin position. With both at (0, 0), target (10, 0) and offset 3, FromBeginPos
            // gives (3, 0) and FromTargetPos gives (7, 0).
            Vector2 currPosition = data.takeCurrentPosAsCenter ? this.mov.GetControllerCenter() : this.mov.GetControllerBottom();
            Vector2 directionToTarget = (targetPos - currPosition).normalized;
            switch (data.offsetType)
            {
                case MovementAttackData.OffsetType.FromBeginPos:
                    targetPos = values.beginPosition + directionToTarget * data.offset;
                    break;
                case MovementAttackData.OffsetType.FromTargetPos:
                    targetPos -= directionToTarget * data.offset;
                    break;
                default:
                    MagicDebug.DebugLogError("Can't evaluate Offset type in this data !", data);
                    break;
            }
        }
        return targetPos;
    }
    private void RotateToTargetDirection(Vector2 direction)
    {
        float angle = Magic.Helpers.MagicGeometry.AngleFromVector2(direction.normalized);
        if (MagicGeometry.AngleBetweenVector2(Vector2.up, direction) >= 0)
        {
            angle -= 180;
        };
        // Only the Z rotation of the controller's transform changes; RotateToNeutral resets it.
        this.controller.Transform.rotation = Quaternion.Euler(0, 0, angle);
    }
    private void RotateToNeutral()
    {
        this.controller.Transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// The direction with the axes that don't move zeroed, normalized unless it is near zero.
    /// </summary>
    private Vector2 AxisDirection(MovementAttackData data, Vector2 direction)
    {
        if (!data.moveOnXAxis)
        {
            direction.x = 0;
        }
        if (!data.moveOnYAxis)
        {
            direction.y = 0;
        }
        // The 0.01 threshold matches the movement check in ToTargetMovementFixedUpdate. For
        // example, (0.6, 0.8) with Y locked becomes (0.6, 0), then (1, 0).
        return direction.magnitude > 0.01f ? direction.normalized : direction;
    }

    private void CheckStop(MovementAttackData data)
    {
        // Only ToTarget movement with stopAttackWhenReachTarget set can end the attack early.
        if (data.movementType != MovementAttackData.MovementType.ToTarget || !data.stopAttackWhenReachTarget) return;
        MovementValues values = this.movementValuesByData[data];
        // The 2D target is compared with its z taken as 0; once within epsilonToStop, the fight
        // component's current attacks are timed out.
        if (Vector3.Distance(this.controller.Transform.position, values.targetPosition) <= data.epsilonToStop)
        {
            this.fightComp.TimeoutCurrentAttacks();
        }
    }
}
