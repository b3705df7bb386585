// Stand-in for the game engine: the base of drawn UI elements; their colour and material are kept, not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public virtual Material material { get; set; }

        public virtual Material materialForRendering => material;

        public RectTransform rectTransform => transform as RectTransform;
    }
}
