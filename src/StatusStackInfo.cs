/// <summary>
/// One stack of a status and how long it has left.
/// </summary>
public class StatusStackInfo
{
    /// <summary>
    /// Zero or less never runs out.
    /// </summary>
    public float duration;
    public float timer;

    public bool IsOver => duration > 0 && timer >= duration;
}
