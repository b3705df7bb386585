using I2.Loc;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>One row of the key-binding screen: the action's name and the element bound to it; clicking it asks for a new one.</summary>
    public class KeyBindingElement : MonoBehaviour, ISelectHandler
    {
        public Selectable selectable;
        public TextMeshProUGUI actionText;
        public TextMeshProUGUI keyText;
        /// <summary>Shown when no element is bound.</summary>
        public string noKeyText = "-";

        public KeyBindingsInfosData.KeyBindingElementInfo Info { get; private set; }

        /// <summary>The binding shown, in the map shown; null when the action has none on that side.</summary>
        public ActionElementMap Binding { get; private set; }

        public void Init(KeyBindingsInfosData.KeyBindingElementInfo info)
        {
            Info = info;
            if (actionText)
                actionText.SetText(string.IsNullOrEmpty(info.actionNameTerm) ? ReInput.mapping.GetAction(info.ActionID)?.descriptiveName : LocalizationManager.GetTermTranslation(info.actionNameTerm));
        }

        /// <summary>Shows the first binding of the action, on the info's side, in that map.</summary>
        public void Refresh(ControllerMap map)
        {
            Binding = null;
            if (map != null)
            {
                foreach (ActionElementMap binding in map.ElementMapsWithAction(Info.ActionID))
                {
                    if (binding.axisContribution == Info.axisContribution)
                    {
                        Binding = binding;
                        break;
                    }
                }
            }
            if (keyText)
                keyText.SetText(Binding != null ? Binding.elementIdentifierName : noKeyText);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }
    }
}
