using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The click listener that the conflict window prefab puts on its Ok button: it answers with
    /// the window instance that holds the button.
    /// </summary>
    public class SaveConflictOkButton : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => GetComponentInParent<SaveConflictWindow>().OnPressOk());
        }
    }
}
