/*
 * Moves the enemy horizontally toward its target and stops once within stopMovingWhenAtDistance.
 * When useRandom is set, that distance is rerolled between the two stopWhenAtDistanceRandom values
 * on enable and at each stop.
 */
using UnityEngine;

public class GoTowardsPlayerCombatBehavior : PlayerDependingMovementCombatBehavior
{
    public Vector2 stopWhenAtDistanceRandom = new Vector2(3, 3);
    public float stopMovingWhenAtDistance = 3f;

    public bool useRandom;

    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();

        if (useRandom)
        {
            stopMovingWhenAtDistance = Random.Range(stopWhenAtDistanceRandom.x, stopWhenAtDistanceRandom.y);
        }
    }

    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate(); 
        if (playerDetect.CurrentTarget != null)
        {
            float distance = Mathf.Abs(GetPlayerDistance());
            if(distance < stopMovingWhenAtDistance)
            {
                // The base FixedUpdate then counts how long movement stays off and restores it
                // after TimeBeforeGoingToNormalMovement.
                canMove = false;
                anim.SetFloat(AnimToHashCode.desiredSpeedX, 0f);

                if (useRandom)
                {
                    stopMovingWhenAtDistance = Random.Range(stopWhenAtDistanceRandom.x, stopWhenAtDistanceRandom.y);
                }
            }
        }
    }

    protected override void DoMovement()
    {
        base.DoMovement();
        // The sign of the signed x gap gives -1 or 1, so the enemy heads toward the target's side.
        move.NormalMovement(Mathf.Sign(GetPlayerDistance()), 0f, -1, -1);
    }
}
