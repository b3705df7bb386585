// Stand-in for the game engine: a renderer's materials and switch kept; visible when an enabled camera's view holds its bounds.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] kept;

        public bool enabled { get; set; } = true;

        /// <summary>This renderer's own materials; one blank material until some are given.</summary>
        public Material[] materials
        {
            get => kept ??= new[] { new Material((Shader)null) };
            set => kept = value;
        }

        public Material material
        {
            get => materials[0];
            set => materials = new[] { value };
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Bounds box = bounds;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.Sees(box))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
