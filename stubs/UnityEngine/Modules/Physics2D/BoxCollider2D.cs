// Stand-in for the game engine: a box collider, its size and offset scaled by the transform.
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds => new Bounds(Center, Scaled(size));
    }
}
