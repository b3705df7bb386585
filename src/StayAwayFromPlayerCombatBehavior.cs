/*
 * Keeps the enemy between minDistance and maxDistance from its target: it halts inside that band,
 * flees when closer and approaches when farther.
 */
using UnityEngine;

public class StayAwayFromPlayerCombatBehavior : PlayerDependingMovementCombatBehavior
{
    public float minDistance = 2f;
    public float maxDistance = 10f;

    private bool needToFlee;

    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if(this.playerDetect.CurrentTarget != null)
        {
            float distance = Mathf.Abs(GetPlayerDistance());
            if (distance >= minDistance && distance <= maxDistance)
            {
                // Inside the band needToFlee keeps its last value, but no movement happens while
                // canMove is false.
                canMove = false;
                anim.SetFloat(AnimToHashCode.desiredSpeedX, 0f);
            }
            else if (distance < minDistance)
            {
                canMove = true;
                needToFlee = true;
            }
            else if (distance > maxDistance)
            {
                canMove = true;
                needToFlee = false;
            }
        }
    }

    protected override void DoMovement()
    {
        base.DoMovement();
        float playerSide = Mathf.Sign(GetPlayerDistance());
        // Fleeing reverses the target's side, so a target to the right with needToFlee set moves
        // the enemy left.
        move.NormalMovement(needToFlee ? -playerSide : playerSide, 0f, -1, -1);
    }
}
