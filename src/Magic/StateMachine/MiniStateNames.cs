/*
 * String constants naming extra states on top of those inherited from StateNames; each value is
 * exactly its own field name.
 */
namespace Magic.StateMachine
{
    public class MiniStateNames : StateNames
    {
        public const string Combat = "Combat";
        public const string Waiting = "Waiting";
        public const string Roaming = "Roaming";
        public const string Surprised = "Surprised";
        public const string Wait = "Wait";
        public const string Zipline = "Zipline";
    }

}
