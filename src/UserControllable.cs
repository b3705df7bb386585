/*
 * Links a controlled character's state machine, input handler, movement and room-change detector.
 * A reference set in the inspector is kept; otherwise the first match among the controller's
 * children is used.
 */
using Magic.StateMachine;

/// <summary>
/// A character that a player drives: its input, movement, room tracking and state machine.
/// </summary>
public class UserControllable : MagicBehavior
{
    public StateMachine Statemachine;
    public GenericInputHandler inputHandler;
    public BaseControllerMovement movementHandler;
    public RoomChangeDetector roomChange;

    /// <summary>
    /// The base method runs first because the lookups search under controller. A component that is
    /// not found stays null.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (Statemachine == null)
        {
            Statemachine = controller.GetComponentInChildren<StateMachine>();
        }
        if (inputHandler == null)
        {
            inputHandler = controller.GetComponentInChildren<GenericInputHandler>();
        }
        if (movementHandler == null)
        {
            movementHandler = controller.GetComponentInChildren<BaseControllerMovement>();
        }
        if (roomChange == null)
        {
            roomChange = controller.GetComponentInChildren<RoomChangeDetector>();
        }
    }
}
