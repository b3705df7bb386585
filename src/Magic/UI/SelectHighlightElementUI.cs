using UnityEngine;

namespace Magic.UI
{
    /// <summary>While enabled, the highlight is shown exactly when the target is the selected object.</summary>
    public class SelectHighlightElementUI : MonoBehaviour
    {
        /// <summary>The object whose selection is watched; this game object when empty.</summary>
        public GameObject target;
        public GameObject highlight;

        private void OnDisable()
        {
            if (highlight)
                highlight.SetActive(false);
        }

        private void LateUpdate()
        {
            UnityEngine.EventSystems.EventSystem system = UnityEngine.EventSystems.EventSystem.current;
            bool selected = system != null && system.currentSelectedGameObject == (target ? target : gameObject);
            if (highlight && highlight.activeSelf != selected)
                highlight.SetActive(selected);
        }
    }
}
