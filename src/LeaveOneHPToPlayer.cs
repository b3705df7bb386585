/*
 * Brings the first player down to one hit point, either at once or after a delay, and can then add
 * permanent damage.
 */
using Magic.Helpers;
using UnityEngine;

/// Action that leaves 1hp to the player
public class LeaveOneHPToPlayer :  GameAction
{
    public float permanentDamagePercentage = 100;

    public float delay = 0f;

    public bool applyPermanentDamage;

    public override void Action(MonoBehaviour actionCaller)
    {

        if (delay <= 0)
        {
            EffectiveAction(actionCaller);
        }
        else
        {
            MagicUtility.RunAfter(() =>
            {
                EffectiveAction(actionCaller);
            }, delay);
        }
    }


    private void EffectiveAction(MonoBehaviour caller)
    {
        ClassicHealthManager health = null;

        //get healthmanager
        (PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller.TryGetSpecificBehavior<ClassicHealthManager>(out health);

        //test if null
        if (health == null)
        {
            return;
        }

        //test if already to one hp
        if (health.CurrentLife - 1 == 0)
        {
            return;
        }

        //apply substraction of one life
        health.ApplyDamage(health.CurrentLife - 1, true, health);

        if (applyPermanentDamage)
        {
            // Runs only after the damage step, so it is skipped whenever an early return fires,
            // such as when the player is already at 1 life.
            health.AddPermanentDamage(permanentDamagePercentage);
        }
    }
}
