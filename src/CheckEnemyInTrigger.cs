/*
 * Reports an activable event through SendEvent once the colliding enumerator has reported no
 * objects for longer than timeWithNoEnemy seconds. Any object found resets the timer. The
 * send-once latch works as in CheckControllerState.
 */
using Magic;
using Magic.Characters;
using Magic.GPE;
using Magic.GPE.Link;
using UnityEngine;

public class CheckEnemyInTrigger : GPETrigger, ILinkedObject, IOnEnable, IOnDisable, IOnStart, IOnUpdate
{
    public float timeWithNoEnemy = 1f;
    public CollidingEnumerator collidingCol;
    private float timer;

    private MagicEvent eventToSend;
    private bool needToSendEvent;
    private bool needToStopEvent;

    public override void OnAwake()
    {
        base.OnAwake();
        eventToSend = new MagicEvent();
    }

    public void OnEnableBehavior()
    {
    }

    public void OnDisableBehavior()
    {
    }

    public void OnStart()
    {
    }

    public void OnUpdate()
    {
        // The timer grows only while nothing is colliding; a null collider source also counts as
        // empty.
        if(collidingCol.ObjectsCollidingCol != null && collidingCol.ObjectsColliding.Count > 0)
        {
            timer = 0;
        }
        else
        {
            timer += Time.deltaTime;
        }

        if (timer > timeWithNoEnemy && !needToStopEvent)
        {
            needToSendEvent = true;
        }
        else if (needToStopEvent)
        {
            needToSendEvent = false;
        }
    }

    public void ReceiveEvent(MagicEvent magicEvent)
    {
    }

    /// <summary>
    /// canSendEvent is true on the first poll after the condition is met; that poll sets
    /// needToStopEvent, which keeps later polls false.
    /// </summary>
    public MagicEvent SendEvent()
    {
        if (eventToSend == null)
            return null;

        eventToSend.eventName = MagicEventName.activableEvent;
        eventToSend.canSendEvent = needToSendEvent;
        if (needToSendEvent)
        {
            needToStopEvent = true;
        }

        return eventToSend;
    }

    public void Connect(ILinkedObject connectedObject)
    {
    }

    public void UseEvent()
    {
    }
}
