using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The event trigger that the elevator menu's prefab puts on each card: selecting the card's
    /// button tells the card.
    /// </summary>
    public class RunFlowCardSelection : MonoBehaviour, ISelectHandler
    {
        public ElevatorSelectionCardUI card;

        public void OnSelect(BaseEventData eventData)
        {
            card.OnSelect();
        }
    }
}
