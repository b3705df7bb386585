/// <summary>
/// One-time attack behavior that runs the base Execute and then calls FlipForLastUsedWeapon on an
/// AutoFlipAttackHandler. The handler is taken from the controller's children when none is
/// assigned.
/// </summary>
public class AutoFlipAttackBehaviour : OneTimeAttackBehavior
{
    public AutoFlipAttackHandler autoFlipHandler;

    protected override void Execute(OneTimeAttackSubBehaviorData data)
    {
        base.Execute(data);
        autoFlipHandler.FlipForLastUsedWeapon();
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (autoFlipHandler == null)
        {
            autoFlipHandler = controller.GetComponentInChildren<AutoFlipAttackHandler>();
        }
    }
}
