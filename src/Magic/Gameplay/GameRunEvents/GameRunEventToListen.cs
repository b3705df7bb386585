using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// A game run event that a quest, challenge or counter waits for, with the filters it must pass.
    /// </summary>
    [Serializable]
    public class GameRunEventToListen
    {
        [GameRunEvent] public string eventName;

        /// <summary>
        /// For a breakroom challenge: met when the event came (true) or never came (false).
        /// </summary>
        public bool shouldReceiveEvent = true;

        public GameRunEventFilterData.EFilterBehavior filterBehavior = GameRunEventFilterData.EFilterBehavior.AllMustValidate;
        public List<GameRunEventFilterData> filters = new List<GameRunEventFilterData>();

        public bool IsConcerned(GameRunEvent evt)
        {
            return evt != null && evt.Name == eventName;
        }

        public bool IsValid(GameRunEvent evt, UnityEngine.Object context = null)
        {
            return GameRunEventUtils.ValidateFilters(evt, filters, filterBehavior, context);
        }
    }
}
