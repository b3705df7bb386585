/// <summary>
/// A door that opens for good when its health runs out.
/// </summary>
public class DestroyableDoorBehavior : BaseDoor
{
    public DamageReceiver damageReceiver;

    public ClassicHealthManager healthManager;

    /// <summary>
    /// Any reference left empty is looked up among the controller's children.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (damageReceiver == null)
            damageReceiver = controller.GetComponentInChildren<DamageReceiver>();
        if (healthManager == null)
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The subscription made here is removed in OnDisable, so a disabled door ignores hits.
        if (damageReceiver)
            damageReceiver.OnReceiveHit += OnHit;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (damageReceiver)
            damageReceiver.OnReceiveHit -= OnHit;
    }

    private void OnHit(FightCollider source)
    {
        // The health manager is read every time a hit is received: the door opens on the first hit
        // at which life is zero or below, and later hits on the open door do nothing.
        if (!IsDoorOpen && healthManager && healthManager.CurrentLife <= 0f)
            OpenDoor(true);
    }
}
