/*
 * Runs the status's dash actions each time the first player starts a dash. It subscribes to that
 * player's dash handler when it is created and unsubscribes when the status ends.
 */
using UnityEngine;

public class OnDashStatusBehaviour : GenericStatusBehavior
{
    public new OnDashStatusData MyStatuData
    {
        get => base.MyStatuData as OnDashStatusData;
        set => base.MyStatuData = value;
    }

    private ClassicDashHandler dashHandler;

    public OnDashStatusBehaviour (GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base (data, controller, manager, specificStartTime)
    {
        // The handler comes from the first spawned player, not from the status's own controller.
        // With no player or no handler, no dash event is ever received.
        var player = PlayerSpawner.GetFirstPlayer();
      
        if (player)
        {
            player.controller.TryGetSpecificBehavior(out dashHandler);

            if (dashHandler)
            {
                dashHandler.RegisterOnDashEvent(OnDashEvent);
            }
        }
    }

    public override void OnStatuEnd()
    {
        base.OnStatuEnd();

        if(dashHandler)
        {
            dashHandler.RegisterOnDashEvent(OnDashEvent, false);
        }
    }

    public void OnDashEvent(bool begin)
    {
        if(begin)
        {
            MyStatuData.onDashActions?.Execute(Manager);
        }
    }
}
