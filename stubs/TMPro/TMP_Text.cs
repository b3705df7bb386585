// Stand-in for TextMeshPro: the base of the text components; the text and its look are kept, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public float fontSize = 36f;

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>syncTextInputBox only matters to an input field, which nothing here has.</summary>
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        /// <summary>The text is the chars up to the first null char, as the text parser reads them.</summary>
        public void SetCharArray(char[] sourceText) => text = sourceText == null ? "" : new string(sourceText).Split('\0')[0];
    }
}
