// Stand-in for the game engine: a mesh renderer, its materials kept.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
