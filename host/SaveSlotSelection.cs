using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The event trigger that the scene puts on each save slot button: selecting the button tells
    /// the selector its slot.
    /// </summary>
    public class SaveSlotSelection : MonoBehaviour, ISelectHandler
    {
        private SaveSlotSelectorUI selector;
        private int slot;

        public void Set(SaveSlotSelectorUI slotSelector, int slotId)
        {
            selector = slotSelector;
            slot = slotId;
        }

        public void OnSelect(BaseEventData eventData)
        {
            selector.UpdateSelectedSLot(slot);
        }
    }
}
