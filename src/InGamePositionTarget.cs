using Magic.RoomEditor;

/// <summary>
/// A named place of a level that behaviours can be sent to, registered with the
/// InGamePositionTargetManager while enabled.
/// </summary>
public class InGamePositionTarget : MagicBehavior, IOnEnable, IOnDisable
{
    public string targetName;

    public string category;

    public RoomData Room => RoomHandler.GetRoomFromPosition(transform.position);

    public void OnEnableBehavior()
    {
        Register();
    }

    public void OnDisableBehavior()
    {
        InGamePositionTargetManager.Unregister(this);
    }

    public void Register()
    {
        InGamePositionTargetManager.Register(this);
    }

    public bool IsRegistered()
    {
        return InGamePositionTargetManager.IsRegistered(this);
    }
}
