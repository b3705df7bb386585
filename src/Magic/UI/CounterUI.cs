using TMPro;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>A number shown in a text.</summary>
    public class CounterUI : MonoBehaviour
    {
        public TextMeshProUGUI counterText;

        public int Value { get; private set; }

        /// <summary>Back to zero, shown at once.</summary>
        public void Reset()
        {
            Value = 0;
            if (counterText)
                counterText.text = Value.ToString();
        }
    }
}
