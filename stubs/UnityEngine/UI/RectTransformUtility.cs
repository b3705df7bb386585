// Stand-in for the game engine: conversions between world, screen and UI rectangle positions.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Without a camera (an overlay canvas) world and screen positions are the same.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }
    }
}
