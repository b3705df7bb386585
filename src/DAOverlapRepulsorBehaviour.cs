/*
 * Adjusts overlap repulsion between this controller and others according to dash, capture,
 * ejection and attack states. ApplyRepulsion discards the caller's force direction and gives the
 * base either 0 or, while dashing, the reverse of the sprite direction; it marks the repulsion
 * blocked whenever it is dashing or ShouldControllerInfoBlock holds. The other overrides are
 * predicates built from the same checks: the "Dash" state, the other repulser's blockDash and
 * movingAttacksBlockPlayer data, and which way the sprite faces relative to the other controller.
 */
using UnityEngine;

public class DAOverlapRepulsorBehaviour : OverlapRepulsorBehaviour
{
    protected override float ApplyRepulsion(ControllerInfo otherController, float forceDirection = 0.0f)
    {
        // The incoming argument is always overwritten, so 0 reaches the base when this controller
        // is neither dashing nor blocked.
        forceDirection = 0;

        bool isDashing = userController.Statemachine.IsStateActive("Dash");

        if (isDashing || ShouldControllerInfoBlock(otherController))
        {
            if (isDashing)
            {
                // A dash pushes against the facing direction, so a sprite facing right (1) gives
                // -1.
                forceDirection =
                    -userController.uturnHandler.GetSpriteDirection();
            }

            isBlocked = true;
        }

        return base.ApplyRepulsion(otherController, forceDirection);
    }

    protected override bool NeedToSetSmallRepulse(ControllerInfo info)
    {
        bool isDashing = userController.Statemachine.IsStateActive("Dash");
        // True when the other repulser's data has blockDash set for this controller, and false for
        // a null info.
        bool nobodyBlocksDash =

            info != null &&
            info.repulser.allData.CurrentData.blockDash.GetValue(controller);
        // True when the other repulser's direction differs from the direction this sprite faces.
        bool goingAwayFromPlayer =
            GetRepulsorDirection(info) !=
            userController.uturnHandler.GetSpriteDirection();

        // False only when all three hold at once: the other blocks dashes, this controller is
        // dashing, and the two directions differ.
        bool conditionForPlayerDashPenetration =
            !(nobodyBlocksDash && isDashing && goingAwayFromPlayer);

        // True when the other has no fight component, when it is neither attacking nor in a moving
        // attack, or when this controller is dashing.
        bool isplayerAttackingForwardOrForceRepulsein =

            !info.repulser.fight ||
            ((!IsAttacking(info) && !IsInMovingAttack(info))
             || isDashing);

        // Requires that this controller is not attacking, or is in a melee attack flagged to
        // ignore the repulsor, and that both conditions above hold.
        return (fight.IsInAtk == false ||
                (fight.IsInAtk && fight is PlayerMeleeFightComponent fightComponent &&
                 fightComponent.CurrentAttackIgnoreRepulsor))
               && conditionForPlayerDashPenetration && isplayerAttackingForwardOrForceRepulsein;
    }

    protected override bool CanApplyRepulsion(ControllerInfo info)
    {
        bool isDashing = userController.Statemachine.IsStateActive("Dash");

        bool nobodyBlocksDash =
            info.repulser.allData.CurrentData.blockDash.GetValue(controller);
        bool goingAwayFromPlayer =
            GetRepulsorDirection(info) !=
            userController.uturnHandler.GetSpriteDirection();

        bool conditionForPlayerDashPenetration =

            nobodyBlocksDash && isDashing && goingAwayFromPlayer;

        // The normal case requires not captured, not ejected, not dashing, and either no attack or
        // a melee attack that does not ignore the repulsor. This melee check is the reverse of the
        // one in NeedToSetSmallRepulse. The dash-penetration case alone also allows repulsion,
        // even while dashing.
        return (!userController.Statemachine.IsStateActive("Captured") &&
                !userController.damageReceiver.ejectionManager.IsEjected && !isDashing &&
                (fight.IsInAtk == false ||
                 (fight.IsInAtk &&
                  (fight is PlayerMeleeFightComponent) && !(fight as PlayerMeleeFightComponent)
                      .CurrentAttackIgnoreRepulsor))) ||
               conditionForPlayerDashPenetration;
    }

    protected override bool ShouldControllerInfoBlock(ControllerInfo info)
    {
        bool isDashing =
            userController.Statemachine.IsStateActive("Dash");

        // Positive when the other controller's center lies to the right. For example, the other at
        // x 5 and this one at x 3 give 2, whose sign is 1, so a sprite facing right (1) counts as
        // facing it. Mathf.Sign returns 1 for 0.
        float xDifference =

            info.repulser.move.GetControllerCenter().x -
            userController.movementHandler.GetControllerCenter().x;

        bool attackingEnemyPushedFromBehind =
            info.repulser.fight && IsAttacking(info)
                                && !isDashing
                                && userController.uturnHandler.GetSpriteDirection() == Mathf.Sign(xDifference);

        bool playerAttackedPushedFromBehind =
            fight.IsInAtk
            && userController.uturnHandler.GetSpriteDirection() == Mathf.Sign(xDifference);

        // Both cases require this sprite to face toward the other controller.
        return attackingEnemyPushedFromBehind || playerAttackedPushedFromBehind;
    }

    protected override bool ForceOnlyRepulseOneDir(ControllerInfo otherController)
    {
        return false;
    }


    /// <summary>
    /// Requires the other's movingAttacksBlockPlayer flag, a fight component, a current attack with
    /// a MovementAttackData sub-behavior, and nonzero average horizontal movement.
    /// </summary>
    protected override bool IsInMovingAttack(ControllerInfo info)
    {
        return info.repulser.allData.CurrentData.movingAttacksBlockPlayer.GetValue(controller) &&
               info.repulser.fight &&
               info.repulser.fight.CurrentAttackHasOneOfSubBehavior(typeof(MovementAttackData)) &&
               info.repulser.move.GetAvrLastMove().x != 0;
    }
}
