/*
 * Timings in seconds, read by PeriodicDamageTrigger's fixed-update attack cycle.
 */
using UnityEngine;

public class PeriodicDamageTriggerData : GameData
{
    public float firstActivationDelay;

    public float attackCooldown = 5;
    public float preparationAnimationTimer = 1.5f;
}
