// Stand-in for the game engine: a 2D collider, an axis-aligned box around its transform that queries and triggers test.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool usedByEffector { get; set; }

        /// <summary>The world box; a shape without a size is a point at its offset.</summary>
        public virtual Bounds bounds => new Bounds(Center, Vector3.zero);

        protected Vector3 Center
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            }
        }

        protected Vector3 Scaled(Vector2 size)
        {
            Vector3 scale = transform.lossyScale;
            return new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f);
        }
    }
}
