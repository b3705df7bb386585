using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The event trigger that the weapon and curse screens' prefabs put on a selectable: selecting
    /// and deselecting it call the script's handlers.
    /// </summary>
    public class WeaponsSelection : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public UnityEvent onSelect = new UnityEvent();
        public UnityEvent onDeselect = new UnityEvent();

        public void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            onDeselect.Invoke();
        }

        public static void On(Component target, UnityAction select, UnityAction deselect = null)
        {
            WeaponsSelection selection = target.gameObject.AddComponent<WeaponsSelection>();
            selection.onSelect.AddListener(select);
            selection.onDeselect.AddListener(deselect);
        }
    }
}
