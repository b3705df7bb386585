// Stand-in for the game engine: fades and blocks a UI branch; Selectable reads interactable from it.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float alphaValue = 1f;

        public float alpha
        {
            get => alphaValue;
            set => alphaValue = Mathf.Clamp01(value);
        }

        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
