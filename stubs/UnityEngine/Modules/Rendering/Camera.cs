// Stand-in for the game engine: a camera's lens kept; points mapped between world, viewport and screen by its projection.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float? fixedAspect;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Pixel size here is the whole target's. Unity scales it by the camera's viewport rect, so
        /// a camera covering part of the screen reports less there.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect
        {
            get => fixedAspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => fixedAspect = value;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            return new Vector3(0.5f + local.x / (2f * halfHeight * aspect), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        /// <summary>Whether the box, seen at its centre's depth, overlaps the view between the clip planes.</summary>
        internal bool Sees(Bounds box)
        {
            // Unity's visibility comes from culling the whole box against the frustum. This test
            // takes only the box's x and y at its centre's depth.
            Vector3 min = WorldToViewportPoint(new Vector3(box.min.x, box.min.y, box.center.z));
            Vector3 max = WorldToViewportPoint(new Vector3(box.max.x, box.max.y, box.center.z));
            return min.z >= nearClipPlane && min.z <= farClipPlane
                && Mathf.Min(min.x, max.x) <= 1f && Mathf.Max(min.x, max.x) >= 0f
                && Mathf.Min(min.y, max.y) <= 1f && Mathf.Max(min.y, max.y) >= 0f;
        }

        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }
    }
}
