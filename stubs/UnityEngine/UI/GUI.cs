// Stand-in for the game engine: the immediate-mode GUI's tint colours, kept for the inspector drawing code.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
    }
}
