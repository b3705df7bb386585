using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The click listener and navigation that the conflict window prefab puts on its Ok button: it
    /// answers with the window instance that holds the button, below the local and cloud toggles.
    /// </summary>
    public class SaveConflictOkButton : MonoBehaviour
    {
        private void Awake()
        {
            SaveConflictWindow window = GetComponentInParent<SaveConflictWindow>();
            Button ok = GetComponent<Button>();
            ok.onClick.AddListener(() => window.OnPressOk());
            window.localToggle.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = window.cloudToggle };
            window.cloudToggle.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = window.localToggle, selectOnDown = ok };
            ok.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = window.cloudToggle };
        }
    }
}
