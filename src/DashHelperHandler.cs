/*
 * Helps the player reach an enemy with an attack made shortly after a dash. The dash-end event,
 * registered while the behaviour is enabled, opens a window by arming shouldCheckForAttack and
 * zeroing elapsedTime. OnUpdate advances the timer and disarms the window once it reaches
 * maxCheckTimeAfterDash. ExecuteHelper uses the window at most once, moving the player beside the
 * closest enemy, unless the data's global switch or the saved in-game option is off.
 */
using Magic.Helpers;
using TriggerHandler;
using UnityEngine;

public class DashHelperHandler : AttackHelper<DashHelperHandlerData, DashHelperHandlerData.DashParams>, IOnUpdate
{
    public ClassicDashHandler dashHandler;

    private bool shouldCheckForAttack = false;
    private float elapsedTime = 0f;

    /// <summary>
    /// Longest window over all weapon params, read once when the behaviour is enabled.
    /// </summary>
    private float maxCheckTimeAfterDash;
    
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if ( dashHandler == null )
            dashHandler = controller?.transform.root.GetComponentInChildren<ClassicDashHandler>();
    }

    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();
        
        maxCheckTimeAfterDash = Data.GetMaxTimeAfterDash();
        
        // Registered on enable and removed on disable, so no dash events arrive while the
        // behaviour is disabled.
        dashHandler.RegisterOnDashEvent(OnDashEvent,true);
    }

    public override void OnDisableBehavior()
    {
        base.OnDisableBehavior();
        
        dashHandler?.RegisterOnDashEvent(OnDashEvent,false);
    }

    /// <summary>
    /// With the global switch off, dash events are ignored. A dash start changes nothing; only a
    /// dash end opens the window.
    /// </summary>
    private void OnDashEvent(bool beginDash)
    {
        if (!Data.isGlobalyEnabled)
            return;
        
        if (beginDash)
            OnDashEnter();
        else
            OnDashExit();
    }

    private void OnDashEnter()
    {
    }

    private void OnDashExit()
    {
        shouldCheckForAttack = true;
        elapsedTime = 0f;
    }

    protected override void ExecuteHelper(DashHelperHandlerData.DashParams dashParams)
    {
        // Skips when the window is not armed, has expired, or the saved dash-helper option is off.
        // Once past this check the window closes whether or not an enemy is found.
        if(!shouldCheckForAttack || elapsedTime >= maxCheckTimeAfterDash || !(SingletonNoEdit<SaveManager>.singleton.AllSavedData as DA_AllSavedData).InGameOptions.dashHelperEnabled )
            return;

        GetCloseToEnemy(dashParams);
        
        shouldCheckForAttack = false;
        elapsedTime = 0f;
    }

    /// <summary>
    /// Any frame outside an open window resets both fields, including the frame on which the window
    /// expires.
    /// </summary>
    public void OnUpdate()
    {
        if (shouldCheckForAttack && elapsedTime < maxCheckTimeAfterDash)
        {
            elapsedTime += Time.deltaTime;
        }
        else
        {
            shouldCheckForAttack = false;
            elapsedTime = 0f;
        }
    }

    private void GetCloseToEnemy(DashHelperHandlerData.DashParams dataForWeapon)
    {
        var closest = GetClosestController(dataForWeapon);
        if (closest == null)
            return;
        bool enemyIsOnRight = closest.controllerMovement.GetControllerBottom().x > movement.GetControllerBottom().x;
        // When facing away from the enemy, horizontal input stronger than horizontalInputLimit
        // (0.6 by default) cancels the pull, so the player can still steer away.
        if((enemyIsOnRight && uturn.GetSpriteDirection() < 0) || (!enemyIsOnRight && uturn.GetSpriteDirection()>0))
        {
            if(Mathf.Abs(inputHandler.GenericData.Horizontal) > dataForWeapon.horizontalInputLimit)
                return;
        }
        
        // Targets just outside the enemy's near side, keeping the player's own y. Example: enemy
        // left-bottom x of 5 and minDistanceToProc of 1 gives x 4.
        float xPosToMove = enemyIsOnRight ?
            closest.controllerMovement.GetControllerLeftBottom().x - dataForWeapon.minDistanceToProc
            :
            closest.controllerMovement.GetControllerRightBottom().x + dataForWeapon.minDistanceToProc;
        
        Vector3 moveToPos = new Vector3(xPosToMove, movement.GetControllerBottom().y);
        movement.InstantMoveTo(moveToPos);
    }
}
