// Stand-in for the game engine: keyboard keys (the ones the game reads), with the engine's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97,
        Delete = 127,
        D = 100,
        E = 101,
        J = 106,
        K = 107,
        L = 108,
        S = 115,
        W = 119,
        Keypad0 = 256
    }
}
