using UnityEngine;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>
    /// One slice of a RadialMenuUI: chosen while the arrow points between the two angles of
    /// angleBounds, in degrees counter-clockwise from the right.
    /// </summary>
    public class RadialMenuButton : MonoBehaviour
    {
        public string buttonName;
        public Image buttonIcon;
        public Transform iconTransform;
        public Image selectionImage;
        public Vector2 angleBounds;
    }
}
