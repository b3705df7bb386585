/// <summary>
/// How an enemy moves while in combat; its CombatBehaviorHandler picks one among those that
/// CanChoose and the Combat state runs it.
/// </summary>
public abstract class CombatBehavior : MagicBehavior
{
    public abstract void CombatUpdate();
    public abstract void CombatFixedUpdate();
    public abstract void ExitBehaviour();

    public virtual bool CanChoose()
    {
        return true;
    }
}
