/*
 * Wakes the linked destructible damage trigger when the player enters this 2D trigger and it is
 * not awake already. The check uses the root object's tag, so any child collider of the player
 * counts.
 */
using DG.Tweening;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

public class DestructibleDamageAwaken : MagicBehavior
{
    public DestructibleDamageTrigger destructibleDamage;

    protected override void LinkAllDependencies()
    {
        // Unless set in the inspector, it takes the first DestructibleDamageTrigger found under
        // the controller.
        if (destructibleDamage == null)
        {
            destructibleDamage = controller.GetComponentInChildren<DestructibleDamageTrigger>();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // je cherche le tag PLayer
        if (collision.gameObject.transform.root.tag == "Player"
            && destructibleDamage.isAwaken == false)
        {
            destructibleDamage.PlayerEnterAwakenCollider();
        }
    }
}
