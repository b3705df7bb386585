/*
 * Prepares a controller for play each time it is enabled: it clears the waiting flag, hides the
 * waiting object and turns gravity on. Links to the state machine, gravity handler and movement
 * are filled from the controller's children only when they are not already assigned. OnUpdate does
 * nothing.
 */
using DeathAP.Player;
using Magic;
using Magic.StateMachine;
using UnityEngine;

public class RoomLoadedCheck : MagicBehavior, IOnUpdate, IOnEnable {

    public GameObject toEnableIfWaiting;
    
    public StateMachine stateMachine;
    public GenericGravityHandler gravityHandler;
    public BaseControllerMovement move;

    private bool isWaiting;

    public void OnEnableBehavior()
    {
        isWaiting = false;
        if (toEnableIfWaiting)
        {
            toEnableIfWaiting.SetActive(false);
        }
        // gravityHandler must be set by then, either assigned or found in LinkAllDependencies, or
        // this access fails.
        gravityHandler.ShouldApplyGravity = true;
    }

    public void OnUpdate()
    {
        
    }

    protected override void LinkAllDependencies()
    {
        if (stateMachine == null)
        {
            stateMachine = controller.GetComponentInChildren<StateMachine>();
        }
        if (gravityHandler == null)
        {
            gravityHandler = controller.GetComponentInChildren<GenericGravityHandler>();
        }
        if (move == null)
        {
            move = controller.GetComponentInChildren<BaseControllerMovement>();
        }
    }
}
