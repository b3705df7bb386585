/*
 * Tuning values for DestructibleDamageTrigger, read from its data field: flipping, attack
 * cooldown, preparation lead time, respawn delay and preparation animation length.
 */
using MagicGenerator.Editor;
using UnityEngine;

public class DestructibleDamageTriggerData : GameData
{
    // ------------------------------------------

    public bool canFlipDuringAttack;
    
    public float attackCooldown = 5f;

    public float preparationAnimationTimer = 1.5f;
    
    public float respawnTime = 5f;
    
    public float prepAttackAnimOverrideDuration = 1.5f;

    public bool canFlip = true;
}
