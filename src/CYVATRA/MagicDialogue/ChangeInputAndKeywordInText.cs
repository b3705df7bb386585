using System;
using System.Reflection;
using System.Text.RegularExpressions;
using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;

namespace CYVATRA.MagicDialogue
{
    /// <summary>
    /// Rewrites the tags of a text: &lt;input=ActionName&gt; becomes the key bound to that action
    /// (the action's id is the constant of that name in InputActionType), &lt;kw=name&gt; becomes
    /// the keyword's title in its colour, and the keyword is added to keywordsUI.
    /// </summary>
    public abstract class ChangeInputAndKeywordInText : MonoBehaviour
    {
        private static readonly Regex Tag = new Regex(@"<(input|kw)=([^>]+)>", RegexOptions.IgnoreCase);

        public TextMeshProUGUI text;
        public KeywordsManagerUI keywordsUI;
        public int playerId;

        private string lastOutput;

        public abstract Type InputActionType { get; }

        private void Awake()
        {
            if (text == null)
                text = GetComponent<TextMeshProUGUI>();
        }

        /// <summary>Rewrites the text if it was set anew since the last rewrite, or always when forced.</summary>
        public void Refresh(bool force = false)
        {
            if (text == null || (!force && text.text == lastOutput))
                return;
            lastOutput = Tag.Replace(text.text, Replace);
            text.SetText(lastOutput);
        }

        private string Replace(Match match)
        {
            string name = match.Groups[2].Value.Trim();
            if (match.Groups[1].Value.Equals("kw", StringComparison.OrdinalIgnoreCase))
            {
                KeywordsList.KeywordInfo keyword = SingletonScriptableObject<KeywordsList>.Instance.GetKeywordInfo(name);
                if (keyword == null)
                    return name;
                if (keywordsUI)
                    keywordsUI.AddKeyword(keyword);
                string title = LocalizationManager.GetTermTranslation(keyword.titleTerm) ?? keyword.keywordName;
                return "<color=#" + ColorUtility.ToHtmlStringRGB(keyword.color) + ">" + title + "</color>";
            }
            return InputName(name);
        }

        /// <summary>"[Key]" of the action's first binding, the keyboard's when the player has one; the action's name when unbound.</summary>
        private string InputName(string actionName)
        {
            FieldInfo field = InputActionType?.GetField(actionName, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field == null || field.FieldType != typeof(int))
                return actionName;
            int actionId = (int)field.GetValue(null);
            Player player = ReInput.players.GetPlayer(playerId);
            ControllerType type = player.controllers.hasKeyboard ? ControllerType.Keyboard : ControllerType.Joystick;
            ControllerMap map = player.controllers.maps.GetFirstMapInCategory(type, 0, 0);
            if (map != null)
            {
                foreach (ActionElementMap binding in map.ElementMapsWithAction(actionId))
                    return "[" + binding.elementIdentifierName + "]";
            }
            return ReInput.mapping.GetAction(actionId)?.descriptiveName ?? actionName;
        }
    }
}
