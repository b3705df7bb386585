// Stand-in for the game engine: keyboard keys (the ones the game reads), with the engine's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Delete = 127,
        D = 100,
        K = 107,
        Keypad0 = 256
    }
}
