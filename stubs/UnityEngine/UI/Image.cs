// Stand-in for the game engine: a UI image showing a sprite, with its fill amount kept within 0..1.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        /// <summary>The canvas's reference: a sprite of this many pixels per unit shows one UI unit per pixel.</summary>
        private const float ReferencePixelsPerUnit = 100f;

        private float fill = 1f;

        public Sprite sprite;

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }

        /// <summary>Sizes the rectangle to the sprite's pixels, scaled by its pixels per unit, with the anchors joined.</summary>
        public void SetNativeSize()
        {
            if (sprite == null)
            {
                return;
            }
            float scale = ReferencePixelsPerUnit / sprite.pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
        }
    }
}
