/*
 * Holds the actions fired when a dash starts, and creates an OnDashStatusBehaviour bound to itself
 * for each status instance.
 */
using Magic.RoomEditor;
using Sirenix.Serialization;

public class OnDashStatusData : GenericStatusData
{
    public GameAction[] onDashActions;

    public override GenericStatusBehavior CreateInstance (MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new OnDashStatusBehaviour(this, caller, manager, specificStartTime);
    }
}
