public class UturnHandlerData : GameData
{
    /// <summary>The smallest horizontal input that turns the character.</summary>
    public float minHorizontalChangeSide = 0.2f;
    public float uturnDuration;
}
