using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;

/// <summary>
/// DA version of GameRunEventListenerMaster, which applies slot data when choosing a run
/// </summary>
public class DA_GameRunEventListenerMaster : GameRunEventListenerMaster
{
        /// <summary>
        /// Loads and applies the saved data concerning the gameRunEvents, when choosing a run
        /// </summary>
        public override void ApplySavedData()
        {
            // Cleared first so a slot with no saved events starts the run with an empty list
            // instead of the previous slot's events.
            genericEventReceived.Clear();
            var savedEvents = PersistentGameData.instance.GetCurrentGenericEventsReceived();
            if (savedEvents == null) return;
            savedEvents.CopyToCustomEnumerable(ref genericEventReceived);
        }
}
