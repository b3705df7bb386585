using Magic.Helpers;

/// <summary>
/// Listens to its data's message while it lasts and runs the data's actions on each one.
/// </summary>
public class Statu_GameActionListenEventBehavior : GenericStatusBehavior
{
    /// <summary>
    /// When set, the actions also run once when the status starts, as when a saved status comes
    /// back with the player.
    /// </summary>
    public bool shouldExecuteActionsOnPlayerSpawn;

    public Statu_GameActionListenEventData MyStatuData
    {
        get { return base.MyStatuData as Statu_GameActionListenEventData; }
        set { base.MyStatuData = value; }
    }

    public Statu_GameActionListenEventBehavior(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
        : base(data, controller, manager, specificStartTime)
    {
    }

    public override void OnStatuStart()
    {
        base.OnStatuStart();
        EventManager.AddListener((int)MyStatuData.eventToListen, OnEvent);
        if (shouldExecuteActionsOnPlayerSpawn)
            MyStatuData.actionsOnEvent.Execute(Manager);
    }

    public override void OnStatuEnd()
    {
        base.OnStatuEnd();
        EventManager.RemoveListener((int)MyStatuData.eventToListen, OnEvent);
    }

    private void OnEvent(object parameter)
    {
        MyStatuData.actionsOnEvent.Execute(Manager);
    }
}
