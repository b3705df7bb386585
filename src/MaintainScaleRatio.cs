/*
 * Each frame, rescales a RectTransform on the chosen axes in proportion to its current rect size
 * and leaves the other axis unchanged.
 */
using UnityEngine;

public class MaintainScaleRatio : MonoBehaviour
{
    [System.Serializable]
    public class ScaleInfo
    {
        public float size;
        public float scale;

        public float ComputeNewScale(float currentSize)
        {
            // Scales linearly with size: a reference size of 100 at scale 1 and a width of 150
            // give scale 1.5.
            return scale * currentSize / size;
        }
    }

    public RectTransform rectTransform;

    public bool applyToHorizontalScale;
    public ScaleInfo horizontalInfo;

    public bool applyToVerticalScale;
    public ScaleInfo verticalInfo;

    private void Update()
    {
        Vector2 scales = rectTransform.localScale;

        if (applyToHorizontalScale)
        {
            scales.x = horizontalInfo.ComputeNewScale(rectTransform.rect.width);
        }

        if (applyToVerticalScale)
        {
            scales.y = verticalInfo.ComputeNewScale(rectTransform.rect.height);
        }

        rectTransform.localScale = scales;
    }
}
