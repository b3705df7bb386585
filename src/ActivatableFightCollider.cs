/*
 * Runs a timed attack hitbox. When activated and not cooling down, it turns the collider and its
 * effect object on, either at once or after a start delay. It keeps them on for a set time, then
 * turns them off and blocks new activations for a cooldown. OnUpdate runs the three countdowns
 * each frame in the order delay, active, cooldown, so the frame that ends one stage also starts
 * counting the next.
 */
using Magic.Helpers;
using UnityEngine;

public class ActivatableFightCollider : Activatable, IOnUpdate
{
    public GameObject fightColliderGO;
    public GameObject attackVFX;
    public ActivatableFightColliderData data;

    private bool onCooldown;

    private float currentTimeStayActive;
    private float currentCooldown;

    private float currentStartDelay;

    public override void OnActivated()
    {
        // Only the cooldown blocks activation. Activating again while the collider is already on,
        // with no start delay, restarts its active time.
        if (onCooldown)
            return;

        // Only a delay of exactly zero skips the delay stage. Any other value is counted down in
        // OnUpdate, which starts the active time when it reaches zero.
        if(data.startDelay == 0)
        {
            currentTimeStayActive = data.timeStaysActive;
            ActivateDamageCollider(true);
        } 
        else 
        {
            currentStartDelay = data.startDelay;
        }
    }

    public void ActivateDamageCollider(bool activate)
    {
        fightColliderGO.SetActive(activate);
        attackVFX.SetActive(activate);
    }

    public void OnUpdate() 
    {
        if(currentStartDelay > 0)
        {
            currentStartDelay -= Time.deltaTime;
            if(currentStartDelay <= 0)
            {
                currentTimeStayActive = data.timeStaysActive;
                ActivateDamageCollider(true);
            }
        }

        if(currentTimeStayActive  > 0)
        {
            currentTimeStayActive -= Time.deltaTime;
            if (currentTimeStayActive <= 0)
            {
                // Clamping to zero keeps this branch idle until the next activation sets the
                // active time again.
                currentTimeStayActive = 0;
                onCooldown = true;
                currentCooldown = data.cooldownTime;
                ActivateDamageCollider(false);
            }
        }

        // The cooldown set just above is already reduced in the same frame it starts.
        if(currentCooldown > 0)
        {
            currentCooldown -= Time.deltaTime;
            if (currentCooldown <= 0)
            {
                currentCooldown = 0;
                onCooldown = false;
            }
        }

    }
}
