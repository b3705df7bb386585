/*
 * Changes the bearer's movement speed while the status runs. At start it adds either a flat speed
 * mod or a speed multiplier mod, and at end it removes a mod of the same kind.
 */
using Magic.Helpers;
using UnityEngine;

public class SlowStatuBehavior : Statu_GameActionOverTimeBehavior
{
    /// <summary>
    /// Found on the manager's controller at construction; start and end both dereference it.
    /// </summary>
    private BaseControllerMovement move;
    /// <summary>
    /// Handle returned by the add call, kept so that the end removes exactly that modifier.
    /// </summary>
    private BaseControllerMovement.SpeedModifier speedModifier;

    public new SlowStatuData MyStatuData
    {
        get => base.MyStatuData as SlowStatuData;
        set => base.MyStatuData = value;
    }

    public SlowStatuBehavior (GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0) : base (data, controller, manager, specificStartTime)
    {
        manager.controller.TryGetSpecificBehavior(out move);
    }

    public override void OnStatuStart()
    {
        base.OnStatuStart();

        if(MyStatuData.useSpeedMultiplierInstead)
        {
            speedModifier = move.AddSpeedMultiplierMod(MyStatuData.speedModifier);
        }
        else
        {
            speedModifier = move.AddSpeedMod(MyStatuData.speedModifier);
        }
    }

    public override void OnStatuEnd()
    {
        base.OnStatuEnd();

        if(MyStatuData.useSpeedMultiplierInstead)
        {
            move.RemoveSpeedMultiplierMod(speedModifier);
        }
        else
        {
            move.RemoveSpeedMod(speedModifier);
        }
    }
}
