/// <summary>
/// Contract for a behaviour's awake step, run through OnAwake.
/// </summary>
public interface IOnAwake
{
    void OnAwake();
}
