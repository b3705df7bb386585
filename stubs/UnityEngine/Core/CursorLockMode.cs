// Stand-in for the game engine: how the cursor is held to the window.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Confined
    }
}
