/*
 * Sends the linked destructible damage trigger back to idle when the player's root object leaves
 * this 2D trigger while it is awake. It pairs with DestructibleDamageAwaken, which wakes it.
 */
using DG.Tweening;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

public class DestructibleDamageOutRange : MagicBehavior
{
    public DestructibleDamageTrigger destructibleDamage;

    protected override void LinkAllDependencies()
    {
        if (destructibleDamage == null)
        {
            // Unless set in the inspector, it takes the first DestructibleDamageTrigger found
            // under the controller.
            destructibleDamage = controller.GetComponentInChildren<DestructibleDamageTrigger>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // je cherche le tag PLayer
        if (collision.gameObject.transform.root.tag == "Player"
            && destructibleDamage.isAwaken)
        {
            destructibleDamage.BackToIdle();
        }
    }
}
