/*
 * Replaces the damage ratio with a random value on each call, so hits can come out stronger or
 * weaker.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageConfusedHitStatusGameAction : ModifyDamageStatusGameAction
{
    [HandlePreviousName("rangeForRandom")]
    public HandleFloat rangeForRandomHandle = new HandleFloat(1.0f, "rangeForRandom", typeof(IncreaseDamageConfusedHitStatusGameAction));

    /// <summary>
    /// With a handle value of 1 the ratio is drawn between -1 and 1, and increaseDamage is left
    /// untouched.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Retrieve the ratio for the random generation
        float randomPull = Random.Range(-rangeForRandomHandle.GetValue(statusManager.controller), rangeForRandomHandle.GetValue(statusManager.controller));
        increaseRatio = randomPull; 
    }
}
