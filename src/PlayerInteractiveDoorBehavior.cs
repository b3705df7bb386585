/*
 * Door that opens when the player presses its input. It opens away from the player, using a
 * direction picked from which side of the door the player is on.
 */
using UnityEngine;

public class PlayerInteractiveDoorBehavior : BaseDoor
{
    // ------------------------------------------
    
    public InputListener inputNeed;

    // ------------------------------------------

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // Always searched again here, replacing any reference assigned in the inspector.
        inputNeed = controller.GetComponentInChildren<InputListener>();
    }

    // ------------------------------------------

    public override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Subscribed on enable and removed on disable, so presses only count while the door is
        // enabled.
        inputNeed.toRunOnPress += OnInputDone;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        inputNeed.toRunOnPress -= OnInputDone;
    }

    private void OnInputDone(UserControllableSimple controller)
    {
        OpenDoor(true, CheckOpeningDirection(controller.transform.position));
    }

    private float CheckOpeningDirection(Vector3 controllerPos)
    {
        float _openDir = 0.0f;

        // A player to the left gives 1, otherwise 0. For example, a player at x 3 and a door at x
        // 5 differ by -2, giving 1.
        if (controllerPos.x - transform.position.x < 0)
        { 
            _openDir = 1.0f;
        }
        return _openDir;
    }
}
