using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>
    /// The dialog box: the speaker's name and the line, written out a few characters at a time on
    /// unscaled time; the scroll input scrolls a long line.
    /// </summary>
    public class DialogTextUI : UIModule
    {
        private const int ValidateActionId = RewiredActions.UIValidate;

        public TextMeshProUGUI speakerNameText;
        public TextMeshProUGUI dialogText;
        public ScrollRect scrollRect;
        public float charactersPerSecond = 40f;
        public float scrollSpeed = 1f;
        /// <summary>Seconds a written line stays before the next one when the dialog needs no press.</summary>
        public float defaultAutoNextDelay = 1.5f;

        private string fullText = string.Empty;
        private float shownCharacters;

        public DialogLine CurrentLine { get; private set; }

        public bool IsLineComplete => shownCharacters >= fullText.Length;

        protected new virtual void Awake()
        {
            base.Awake();
        }

        /// <summary>True in the frame the player asks for the rest of the line or the next one.</summary>
        public virtual bool PlayerPressToNextDialog()
        {
            return ReInput.players.GetPlayer(0).GetButtonDown(ValidateActionId);
        }

        /// <summary>The scroll input, -1 to 1.</summary>
        public virtual float PlayerPressScrollButton()
        {
            return 0f;
        }

        public void ShowLine(DialogLine line, bool showSpeakerName)
        {
            CurrentLine = line;
            fullText = line == null || string.IsNullOrEmpty(line.line) ? string.Empty : LocalizationManager.GetTermTranslation(line.line) ?? line.line;
            shownCharacters = charactersPerSecond > 0f ? 0f : fullText.Length;
            if (speakerNameText)
            {
                CharacterDialogData speaker = line?.speaker?.speakerData;
                speakerNameText.gameObject.SetActive(showSpeakerName && speaker != null);
                if (speaker != null)
                    speakerNameText.SetText(LocalizationManager.GetTermTranslation(speaker.characterName) ?? speaker.characterName);
            }
            if (scrollRect)
                scrollRect.verticalNormalizedPosition = 1f;
            WriteText();
        }

        public void CompleteLine()
        {
            shownCharacters = fullText.Length;
            WriteText();
        }

        protected virtual void Update()
        {
            if (!IsDisplay)
                return;
            if (!IsLineComplete)
            {
                shownCharacters += charactersPerSecond * Time.unscaledDeltaTime;
                WriteText();
            }
            float scroll = PlayerPressScrollButton();
            if (scrollRect && scroll != 0f)
                scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition + scroll * scrollSpeed * Time.unscaledDeltaTime);
        }

        /// <summary>Writes the shown part; a rich-text tag is written whole or not at all.</summary>
        private void WriteText()
        {
            if (!dialogText)
                return;
            int count = Mathf.Min(fullText.Length, Mathf.FloorToInt(shownCharacters));
            int tagStart = fullText.LastIndexOf('<', count > 0 ? count - 1 : 0);
            if (count > 0 && tagStart >= 0 && fullText.IndexOf('>', tagStart) >= count)
                count = fullText.IndexOf('>', tagStart) + 1;
            dialogText.SetText(fullText.Substring(0, count));
        }
    }
}
