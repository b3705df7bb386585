/// <summary>
/// Shared zone settings: whether controllers must be grounded, lifetime in seconds (-1 for none),
/// exit trigger name and exit delay.
/// </summary>
public abstract class BaseEffectZoneTriggerData : GameData
{
    public bool groundedController = false;
    public float duration = 3.0f;
    public string ExitTriggerName = "Close";
    public float exitDuration = .5f;
}
