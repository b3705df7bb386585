/// <summary>
/// Contract for work to run when the owner is destroyed.
/// </summary>
public interface IOnDestroy
{
    void OnDestroyBehavior();
}
