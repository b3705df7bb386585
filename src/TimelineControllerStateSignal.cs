using Magic.StateMachine;

/// <summary>
/// Target of timeline signals that move its controller's state machine to a named state.
/// </summary>
public class TimelineControllerStateSignal : MagicBehavior
{
    public StateMachine stateMachine;

    public void SetState(string stateName)
    {
        if (stateMachine != null)
            stateMachine.TransitionTo(stateName, null, true);
    }

    protected override void LinkAllDependencies()
    {
        if (stateMachine == null && controller != null)
            stateMachine = controller.GetComponentInChildren<StateMachine>();
    }
}
