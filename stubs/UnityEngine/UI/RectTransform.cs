// Stand-in for the game engine: the transform of a UI object, a rectangle placed by anchors, pivot and size.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>The position of the pivot from the anchors' reference point; it moves localPosition.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>The rectangle around the pivot: sizeDelta plus the part of the parent's size between the anchors.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform parentRect)
                {
                    Rect parentArea = parentRect.rect;
                    size.x += parentArea.width * (anchorMax.x - anchorMin.x);
                    size.y += parentArea.height * (anchorMax.y - anchorMin.y);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Where the anchors, weighted by the pivot, fall in the parent's rectangle (the origin without one).</summary>
        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform parentRect))
            {
                return Vector2.zero;
            }
            Rect parentArea = parentRect.rect;
            float x = Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x);
            float y = Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y);
            return new Vector2(parentArea.xMin + parentArea.width * x, parentArea.yMin + parentArea.height * y);
        }
    }
}
