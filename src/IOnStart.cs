/// <summary>
/// Contract for work run at the owner's start step.
/// </summary>
public interface IOnStart
{
    void OnStart();
}
