using Magic.Helpers;

/// <summary>
/// A status that runs game actions each time a message is sent through the EventManager.
/// </summary>
public class Statu_GameActionListenEventData : GenericStatusData
{
    public EventNames eventToListen;
    public GameAction[] actionsOnEvent = new GameAction[0];

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new Statu_GameActionListenEventBehavior(this, caller, manager, specificStartTime);
    }
}
