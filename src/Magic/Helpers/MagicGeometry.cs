using UnityEngine;

namespace Magic.Helpers
{
    public static class MagicGeometry
    {
        /// <summary>
        /// Where value stands between a and b along the segment, from 0 at a to 1 at b (clamped).
        /// </summary>
        public static float InverseLerpOnVector3(Vector3 a, Vector3 b, Vector3 value)
        {
            Vector3 ab = b - a;
            float lengthSquared = Vector3.Dot(ab, ab);
            if (lengthSquared <= 0f)
                return 0f;
            return Mathf.Clamp01(Vector3.Dot(value - a, ab) / lengthSquared);
        }

        /// <summary>
        /// The angle in degrees from the x axis, counter-clockwise, in -180 to 180.
        /// </summary>
        public static float AngleFromVector2(Vector2 direction)
        {
            return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// False when a coordinate is NaN or infinite.
        /// </summary>
        public static bool IsValid(this Vector3 vector)
        {
            return float.IsFinite(vector.x) && float.IsFinite(vector.y) && float.IsFinite(vector.z);
        }

        public static Vector2 Vector2FromAngle(float degrees)
        {
            float radians = degrees * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
        }

        /// <summary>
        /// The signed angle in degrees from a to b, positive counter-clockwise.
        /// </summary>
        public static float AngleBetweenVector2(Vector2 a, Vector2 b)
        {
            return Vector2.SignedAngle(a, b);
        }
    }
}
