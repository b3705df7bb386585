using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The event trigger that the scene puts on each options entry: selecting and deselecting the
    /// entry tell it so.
    /// </summary>
    public class EntrySelection : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public OptionsEntryUI entry;

        public void OnSelect(BaseEventData eventData)
        {
            entry.OnSelect();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            entry.OnUnSelect();
        }
    }
}
