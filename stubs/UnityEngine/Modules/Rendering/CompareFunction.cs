// Stand-in for the game engine: the stencil and depth tests a material can ask for, numbered as the engine numbers them.
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        NotEqual = 6,
    }
}
