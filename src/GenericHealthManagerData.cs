/// <summary>
/// The life settings of a health manager.
/// </summary>
public class GenericHealthManagerData : GameData
{
    public HandleFloat maxLifeHandle = new HandleFloat(100f, "Max Life", typeof(GenericHealthManagerData));
    /// <summary>
    /// Taken off every hit that is not stick damage, down to zero.
    /// </summary>
    public HandleFloat defenseHandle = new HandleFloat(0f, "Defense", typeof(GenericHealthManagerData));
    /// <summary>
    /// Under this ratio of life the manager is in low life.
    /// </summary>
    public float lowLifeRatio = 0.25f;
}
