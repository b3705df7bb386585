/// <summary>
/// Contract for work run at each frame's update step.
/// </summary>
public interface IOnUpdate
{
    void OnUpdate();
}
