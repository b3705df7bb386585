/// <summary>
/// Contract for work run at each fixed physics step.
/// </summary>
public interface IOnFixedUpdate
{
    void OnFixedUpdate();
}
