public class GroundControllerMovementClassicData : GameData
{
    /// <summary>Seconds a one-way platform is passed through when the character falls from it.</summary>
    public float fallDuration = 0.3f;
    public string nameAnim = "Falling";
}
