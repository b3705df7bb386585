using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The bug report form's reset, as its scene object does it: each time the form opens, its
    /// text fields are empty, as the new report's summary and description are.
    /// </summary>
    public class ReportFormFields : MonoBehaviour
    {
        private void OnEnable()
        {
            foreach (InputField field in GetComponentsInChildren<InputField>(true))
            {
                field.text = "";
            }
        }
    }
}
