using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Sees every game run event sent and remembers which generic events were ever received; the
    /// save keeps that set.
    /// </summary>
    public abstract class GameRunEventListenerMaster : SingletonNoEdit<GameRunEventListenerMaster>
    {
        protected HashSet<int> genericEventReceived = new HashSet<int>();

        public IReadOnlyCollection<int> GenericEventsReceived => genericEventReceived;

        public abstract void ApplySavedData();

        public virtual void OnGameRunEvent(GameRunEvent evt)
        {
            if (evt is GenericGameRunEvent genericEvent && genericEvent.genericEventIndex >= 0)
                genericEventReceived.Add(genericEvent.genericEventIndex);
        }
    }
}
