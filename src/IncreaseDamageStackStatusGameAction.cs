/*
 * Scales a flat damage bonus by the stack count of the status that last called the manager.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageStackStatusGameAction : ModifyDamageStatusGameAction
{
    [HandlePreviousName("ratio")]
    public HandleFloat ratioHandle = new HandleFloat(1.0f, "ratio", typeof(IncreaseDamageStackStatusGameAction));

    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        // Example: a ratio of 2 with 3 stacks gives +6, and 0 stacks give 0.
        increaseDamage = ratioHandle.GetValue(statusManager.controller) * statusManager.LastCallingStatus.NbStacks;
    }
}
