// Stand-in for the game engine: the mouse cursor's visibility and lock, kept.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }
}
