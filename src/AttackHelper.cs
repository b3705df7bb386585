/*
 * Base class for melee attack assistants. When the fight component raises its attack-start event,
 * the parameters for the first current attack's weapon are looked up in Data. If that entry
 * exists, is enabled and does not forbid the attack, the subclass's ExecuteHelper runs. Subclasses
 * can call GetClosestController to pick a target among the colliding enumerator's controllers. The
 * pick uses edge-to-edge distance within the weapon's min/max range and weighs facing according to
 * the weapon's EFacingBehavior. References are filled from the controller's root hierarchy, and
 * the event subscription lasts from OnEnableBehavior to OnDisableBehavior, so fightComponent must
 * be linked before enabling.
 */
using Magic;
using Magic.EditorS.PropertyDrawers;
using System.Linq;
using UnityEngine;

public abstract class AttackHelper<T,V> : MagicBehavior, IOnEnable, IOnDisable where T : AttackHelperData<V> where V : AttackHelperDataBase.ParamsByWeapon
{
    public T Data;

    public CollidingEnumerator collidingEnumerator;
    public GenericInputHandler inputHandler;
    public PlayerMeleeFightComponent fightComponent;
    public BaseControllerMovement movement;
    public UturnHandler uturn;

    /// <summary>
    /// Only fields left null are searched, so references assigned in the editor are kept. The
    /// search runs through the whole root hierarchy of the controller; when controller is null, the
    /// null-conditional leaves the field null.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (inputHandler == null)
        {
            inputHandler = controller?.transform.root.GetComponentInChildren<GenericInputHandler>();
        }
        if (fightComponent == null)
        {
            fightComponent = controller?.transform.root.GetComponentInChildren<PlayerMeleeFightComponent>();
        }
        if (movement == null)
        {
            movement = controller?.transform.root.GetComponentInChildren<BaseControllerMovement>();
        }
        if (uturn == null)
        {
            uturn = controller?.transform.root.GetComponentInChildren<UturnHandler>();
        }
    }

    public virtual void OnEnableBehavior()
    {
        // Subscribing here and unsubscribing in OnDisableBehavior keeps exactly one handler
        // attached while the behavior is enabled.
        fightComponent.OnAttackStart += OnAttackStart;
    }

    public virtual void OnDisableBehavior()
    {
        fightComponent.OnAttackStart -= OnAttackStart;
    }

    protected void OnAttackStart()
    {
        // Only the first entry of currentAtks decides whether the helper runs; an empty list means
        // nothing happens.
        if (fightComponent.currentAtks.Count > 0)
        {
            // Null when no params entry lists this weapon, which the next check treats as
            // disabled.
            V paramForWeapon = Data.GetParamsForWeapon(fightComponent.currentAtks[0].weapon);
            if (paramForWeapon != null && paramForWeapon.isEnable && Data.IsAttackAuthorized(paramForWeapon, fightComponent.currentAtks[0].currentAtk))
            {
                ExecuteHelper(paramForWeapon);
            }
        }
    }

    protected abstract void ExecuteHelper(V paramsForWeapon);

    protected V GetParamsDataForWeapon(Flag weapon)
    {
        return Data.GetParamsForWeapon(weapon);
    }

    /// <summary>
    /// Walks every controller reported by the colliding enumerator and keeps the best candidate in
    /// closestController. Returns null when none lies within the weapon's min/max range or when the
    /// facing rules reject all of them. Facing candidates are handled by the switch below;
    /// non-facing candidates fall to the else branch.
    /// </summary>
    protected ClosestController GetClosestController(AttackHelperDataBase.ParamsByWeapon paramForWeapon)
    {
        ClosestController closestController = null;

        Vector3 playerControllerCenterBottom = movement.GetControllerCenterBottom();

        foreach (BaseControllerMovement controllerMovement in collidingEnumerator.ObjectsMovementBehaviors)
        {
            // The side is decided by center-bottom x; an exact tie counts as the enemy being on
            // the left.
            bool isEnemyAtRightOfPlayer = controllerMovement.GetControllerCenterBottom().x > playerControllerCenterBottom.x;

            // Distance is measured between the facing edges. Example: an enemy on the right with
            // its left-bottom at x=3, and the player's right-bottom at x=0, gives dist 3, inside
            // the default 2.5 to 5 range.
            Vector3 otherController = isEnemyAtRightOfPlayer ? controllerMovement.GetControllerLeftBottom() : controllerMovement.GetControllerRightBottom();
            Vector3 playerController = isEnemyAtRightOfPlayer ? movement.GetControllerRightBottom() : movement.GetControllerLeftBottom();
            float dist = Mathf.Abs(Vector3.Distance(otherController, playerController));
            if(Mathf.Abs(dist) >= paramForWeapon.minDistanceToProc && Mathf.Abs(dist) <= paramForWeapon.maxDistanceToProc)
            {
                // True when the player's own sprite direction points toward this controller,
                // positive meaning right.
                bool controllerFacingPlayer = (isEnemyAtRightOfPlayer && uturn.GetSpriteDirection() > 0) || (!isEnemyAtRightOfPlayer && uturn.GetSpriteDirection() < 0);
                if (controllerFacingPlayer)
                {
                    switch (paramForWeapon.facingBehavior)
                    {
                        // A facing candidate replaces the current best unless that best is also
                        // facing and at least as close. A non-facing best is always replaced.
                        case AttackHelperDataBase.ParamsByWeapon.EFacingBehavior.ALWAYS_PRIO:
                            //if the closest controller is facing and has a smaller distance... 
                            if(closestController != null && closestController.playerIsFacing && dist >= closestController.distance)
                            {
                                continue;
                            }
                            else
                            {
                                //...we directly set our current controller, since we prio it.
                                closestController = new ClosestController(controllerMovement, dist, controllerFacingPlayer);
                            }
                            break;
                        case AttackHelperDataBase.ParamsByWeapon.EFacingBehavior.BONUS_DISTANCE:
                            // Example: dist 3 with bonus 1 becomes 2, and the result is clamped at
                            // 0. The reduced value is stored, so later non-facing candidates are
                            // compared against it.
                            dist = Mathf.Max(0, dist - paramForWeapon.isFacingBonusDistance);

                            if (closestController != null && dist >= closestController.distance)
                            {
                                continue;
                            }
                            else
                            {
                                closestController = new ClosestController(controllerMovement, dist, controllerFacingPlayer);
                            }
                            break;
                        case AttackHelperDataBase.ParamsByWeapon.EFacingBehavior.THRESHOLD:
                            // A facing candidate counts only within the threshold (default 2) and
                            // when strictly closer than the current best, whether or not that best
                            // is facing.
                            if(dist <= paramForWeapon.isFacingDistanceThreshold && (closestController == null || dist < closestController.distance))
                            {
                                closestController = new ClosestController(controllerMovement, dist, controllerFacingPlayer);
                            }
                            break;
                        default:
                            break;
                    }
                    // Skips the non-facing branch for this candidate.
                    continue;
                }
                else
                {
                    bool needToConsider = true;

                    // A facing best blocks a non-facing candidate entirely under ALWAYS_PRIO.
                    // Under THRESHOLD, it blocks the candidate while the best's distance is within
                    // the threshold. Under BONUS_DISTANCE, needToConsider stays true.
                    if (closestController != null && closestController.playerIsFacing)
                    {
                        switch (paramForWeapon.facingBehavior)
                        {
                            case AttackHelperDataBase.ParamsByWeapon.EFacingBehavior.ALWAYS_PRIO:
                                needToConsider = false;
                                break;
                            case AttackHelperDataBase.ParamsByWeapon.EFacingBehavior.THRESHOLD:
                                needToConsider = closestController.distance > paramForWeapon.isFacingDistanceThreshold;
                                break;
                        }
                    }
                    
                    if (needToConsider)
                    {
                        // A strict comparison, so on equal distance the earlier candidate stays.
                        if (closestController == null || dist < closestController.distance)
                        {
                            closestController = new ClosestController(controllerMovement, dist, controllerFacingPlayer);
                        }
                    }
                }
            }
        }

        return closestController;
    }

    /// <summary>
    /// Result of GetClosestController: the chosen movement component, its possibly bonus-reduced
    /// distance, and whether the player faces it.
    /// </summary>
    public class ClosestController
    {
        public BaseControllerMovement controllerMovement;
        public float distance;
        public bool playerIsFacing;

        public ClosestController(BaseControllerMovement baseControllerMovement, float distance, bool facing)
        {
            this.controllerMovement = baseControllerMovement;
            this.distance = distance;
            this.playerIsFacing = facing;
        }
    }
}
