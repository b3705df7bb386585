namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// How a check over several of a controller's items combines them.
    /// </summary>
    public class CheckControllerParams
    {
        public enum ECheckBehavior
        {
            OR,
            AND
        }
    }
}
