// Stand-in for the game engine: a sprite renderer's sprite, tint and flip kept; its bounds from the sprite and the transform.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Vector3 scale = transform.lossyScale;
                Bounds local = sprite.bounds;
                Vector3 center = new Vector3(local.center.x * scale.x * (flipX ? -1 : 1), local.center.y * scale.y, 0f);
                Vector3 size = new Vector3(Mathf.Abs(local.size.x * scale.x), Mathf.Abs(local.size.y * scale.y), 0f);
                return new Bounds(transform.position + center, size);
            }
        }
    }
}
