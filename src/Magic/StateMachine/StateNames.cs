namespace Magic.StateMachine
{
    /// <summary>
    /// The base of a game's classes of state-name constants.
    /// </summary>
    public class StateNames
    {
    }
}
