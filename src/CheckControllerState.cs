/*
 * Watches a linked controller's state machine. Once the named state has stayed active for longer
 * than timeInState seconds, it reports an activable event through SendEvent. Link sets the
 * controller and fetches its state machine again. After SendEvent has reported the event once,
 * needToStopEvent latches and nothing in this class clears it.
 */
using Magic;
using Magic.GPE;
using Magic.GPE.Link;
using Magic.StateMachine;
using UnityEngine;

public class CheckControllerState : GPETrigger, ILinkedObject, IOnEnable, IOnDisable, IOnStart, IOnUpdate, INeedLinkFromSpawner
{
    public float timeInState = 1f;
    public MagicCustomController controllerToCheck;
    [StateName]
    public string state;

    /// <summary>
    /// Fetched in OnEnableBehavior and again in Link; OnUpdate does nothing while it is null.
    /// </summary>
    private StateMachine controllerStateMachine;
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
        if (controllerToCheck)
        {
            controllerToCheck.TryGetSpecificBehavior(out controllerStateMachine);
        }
    }

    public void OnDisableBehavior()
    {

    }

    public void Link(GameObject target)
    {
        controllerToCheck = target.GetComponent<MagicCustomController>();
        OnEnableBehavior();
    }

    public void OnStart()
    {
    }

    public void OnUpdate()
    {
        if (controllerToCheck == null || controllerStateMachine == null)
            return;

        // The timer counts only unbroken time in the state; leaving the state resets it. With
        // timeInState 1, the state must last just over one second.
        if (controllerStateMachine.IsStateActive(state))
        {
            timer += Time.deltaTime;
        }
        else
        {
            timer = 0;
        }

        if (timer > timeInState && !needToStopEvent)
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
    /// The same event object is reused. canSendEvent is true on the first poll after the condition
    /// is met, and that poll latches needToStopEvent, so the next OnUpdate clears needToSendEvent.
    /// </summary>
    public MagicEvent SendEvent()
    {
        if (eventToSend == null)
            return null;

        eventToSend.eventName = MagicEventName.activableEvent;
        eventToSend.canSendEvent = needToSendEvent;
        if(needToSendEvent)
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
