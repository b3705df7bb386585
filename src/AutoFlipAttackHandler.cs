/*
 * Turns the player toward the nearest valid target when an attack starts, if auto-flip is enabled
 * in the saved in-game options; FlipForLastUsedWeapon triggers the same check without that option.
 * A flip happens only when the sprite faces away from the target and horizontal input stays within
 * the curve's value at time zero. A U-turn in progress inverts the sprite's reported direction.
 * After flipping, a coroutine keeps the player turned toward that target until the curve's last
 * key time, and stops early when input exceeds the curve. While it runs, currentFlipCoroutine is
 * non-null, which blocks another flip.
 */
using Magic;
using System.Collections;
using UnityEngine;

public class AutoFlipAttackHandler : AttackHelper<AutoFlipAttackHandlerData, AutoFlipAttackHandlerData.AutoFlipParams>
{
    private Coroutine currentFlipCoroutine;

    public void FlipForLastUsedWeapon()
    {
        // Skips the saved-option check that ExecuteHelper performs.
        AutoFlipAttackHandlerData.AutoFlipParams weaponParam = GetParamsDataForWeapon(fightComponent.LastUsedWeapon);

        if (weaponParam != null && weaponParam.isEnable)
        {
            CheckIfNeedToFlip(weaponParam);
        }
    }

    protected override void ExecuteHelper(AutoFlipAttackHandlerData.AutoFlipParams paramsForWeapon)
    {
        if (!(SaveManager.singleton.AllSavedData as DA_AllSavedData).InGameOptions.autoFlipEnabled)
        {
            return;
        }

        CheckIfNeedToFlip(paramsForWeapon);
    }

    private void CheckIfNeedToFlip(AutoFlipAttackHandlerData.AutoFlipParams autoFlipParams)
    {
        ClosestController targetController = GetClosestController(autoFlipParams);

        if (targetController != null)
        {
            // True when the player's x exceeds the target's, meaning the target is on the player's
            // left. Combined with a sprite facing right, this triggers the flip.
            bool destinationOnRight = IsRightToDestination(transform.position, targetController.controllerMovement.GetControllerBottom());
            // During a U-turn, the reported direction is about to reverse, so it is read inverted.
            bool spriteOnRight = (uturn.GetSpriteDirection() > 0 && !uturn.IsPerformingUturn()) || (uturn.GetSpriteDirection() < 0 && uturn.IsPerformingUturn());
            bool spriteOnLeft = (uturn.GetSpriteDirection() < 0 && !uturn.IsPerformingUturn()) || (uturn.GetSpriteDirection() > 0 && uturn.IsPerformingUturn());
            if ((destinationOnRight && spriteOnRight) || (!destinationOnRight && spriteOnLeft))
            {
                // With the default curve starting at 1, any input magnitude up to 1 allows the
                // flip.
                if (Mathf.Abs(this.inputHandler.GenericData.Horizontal) <= autoFlipParams.horizontalInputLimitOverTime.Evaluate(0.0f))
                {
                    if (currentFlipCoroutine == null)
                    {
                        uturn.FlipCharacter();
                        currentFlipCoroutine = StartCoroutine(AutoFlipAmongTime(autoFlipParams, targetController));
                    }
                }
            }
        }        
    }

    bool IsRightToDestination(Vector2 origin, Vector2 destination)
    {
        return origin.x > destination.x;
    }

    IEnumerator AutoFlipAmongTime(AutoFlipAttackHandlerData.AutoFlipParams autoFlipParams, ClosestController closestController)
    {
        float elapsedTime = 0.0f;
        // The loop lasts until the time of the curve's last key, which is 1 second for the default
        // curve.
        while (elapsedTime < autoFlipParams.horizontalInputLimitOverTime.keys[autoFlipParams.horizontalInputLimitOverTime.length-1].time)
        {
            // With the default linear curve from 1 to 0.3, the limit at 0.5 s is 0.65; pushing the
            // stick harder cancels the hold.
            if (Mathf.Abs(this.inputHandler.GenericData.Horizontal) > autoFlipParams.horizontalInputLimitOverTime.Evaluate(elapsedTime))
            {
                currentFlipCoroutine = null;
                yield break;
            }

            bool destinationOnRight = closestController.controllerMovement.GetControllerBottom().x > movement.GetControllerBottom().x;
            bool spriteOnRight = (uturn.GetSpriteDirection() > 0 && !uturn.IsPerformingUturn()) || (uturn.GetSpriteDirection() < 0 && uturn.IsPerformingUturn());
            bool spriteOnLeft = (uturn.GetSpriteDirection() < 0 && !uturn.IsPerformingUturn()) || (uturn.GetSpriteDirection() > 0 && uturn.IsPerformingUturn());
            // Here the comparison is target x greater than player x, so the player flips again
            // whenever the target crosses to the side the sprite is not facing.
            if ((destinationOnRight && spriteOnLeft) || (!destinationOnRight && spriteOnRight))
            {
                uturn.FlipCharacter();
            }
            yield return new WaitForEndOfFrame();
            
            // Time is added after the frame wait, so the first check always runs at elapsed 0.
            elapsedTime += Time.deltaTime;
        }
        currentFlipCoroutine = null;
    }
}
