// Stand-in for I2 Localization: the component that puts its term's translation into the text of its game object.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        public string Term
        {
            get => mTerm;
            set => SetTerm(value);
        }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
            {
                mTerm = primary;
            }
            OnLocalize(true);
        }

        /// <summary>A term with no translation leaves the text as it is.</summary>
        public void OnLocalize(bool Force = false)
        {
            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null)
            {
                return;
            }
            Text text = GetComponent<Text>();
            if (text != null)
            {
                text.text = translation;
            }
            TMP_Text tmpText = GetComponent<TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = translation;
            }
        }

        private void OnEnable()
        {
            OnLocalize();
        }
    }
}
