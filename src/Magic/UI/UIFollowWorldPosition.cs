using UnityEngine;

namespace Magic.UI
{
    /// <summary>Keeps a UI element over a world object, at the screen point of its position.</summary>
    public class UIFollowWorldPosition : MonoBehaviour
    {
        public Transform objectToFollow;

        private void LateUpdate()
        {
            if (objectToFollow == null)
                return;
            Vector3 world = objectToFollow.position;
            Camera camera = Camera.main;
            transform.position = camera != null ? camera.WorldToScreenPoint(world) : world;
        }
    }
}
