// Stand-in for the game engine: scene-view gizmos, which nothing here draws.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
