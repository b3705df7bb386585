/// <summary>
/// Contract for work to run when the owner is disabled.
/// </summary>
public interface IOnDisable
{
    void OnDisableBehavior();
}
