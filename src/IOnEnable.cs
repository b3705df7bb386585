/// <summary>
/// Contract for work to run when the owner is enabled.
/// </summary>
public interface IOnEnable
{
    void OnEnableBehavior();
}
