/*
 * Door that switches itself between active and inactive on two fixed durations, driven by
 * fixed-step timers. While active, its collider and sprite are enabled. startingState sets the
 * first phase on each enable, and each phase's timer restarts at zero.
 */
using Magic.Helpers;
using UnityEngine;

public class TimedDoorBehaviour : MagicBehavior, IOnEnable, IOnFixedUpdate
{
    // ------------------------------------------

    public Collider2D doorCollider;
    public SpriteRenderer doorSprite;
    public float timeStaysOpen;
    public float timeStaysClosed;

    public bool startingState;

    private bool isActivated;
    private float currentOpenTimer;
    private float currentClosedTimer;
    
    // ------------------------------------------
    
    protected override void LinkAllDependencies()
    {
    }

    /// <summary>
    /// Both timers reset on every enable, so a re-enabled door starts a fresh phase.
    /// </summary>
    public void OnEnableBehavior()
    {
        isActivated = startingState;
        doorCollider.enabled = isActivated;
        doorSprite.enabled = isActivated;
        currentClosedTimer = 0f;
        currentOpenTimer = 0f;
    }

    public void OnFixedUpdate()
    {
        if (isActivated)
        {
            // The timer is checked before it is added to, so the switch happens on the step after
            // the limit is reached. With a 1 s duration and a 0.02 s step, that is about the 51st
            // step.
            if (currentOpenTimer >= timeStaysOpen)
            {
                isActivated = false;
                currentOpenTimer = 0f;
                doorCollider.enabled = false;
                doorSprite.enabled = false;
            }
            else
            {
                currentOpenTimer += Time.fixedDeltaTime;    
            }
        }
        else
        {
            // Mirrors the open branch, using the closed duration instead.
            if (currentClosedTimer >= timeStaysClosed)
            {
                isActivated = true;
                currentClosedTimer = 0f;
                doorCollider.enabled = true;
                doorSprite.enabled = true;
            }
            else
            {
                currentClosedTimer += Time.fixedDeltaTime;    
            }
        }
    }
}
