using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The event trigger that the weapon and curse screens' prefabs put on a selectable: selecting
    /// and deselecting it call the script's handlers.
    /// </summary>
    public class WeaponsSelection : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public Action onSelect;
        public Action onDeselect;

        public void OnSelect(BaseEventData eventData)
        {
            onSelect?.Invoke();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            onDeselect?.Invoke();
        }

        public static void On(Component target, Action select, Action deselect = null)
        {
            WeaponsSelection selection = target.gameObject.AddComponent<WeaponsSelection>();
            selection.onSelect = select;
            selection.onDeselect = deselect;
        }
    }
}
