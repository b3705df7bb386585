using System;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// A condition on a game run event. Without an override of IsEventValid it passes the events of
    /// EventType.
    /// </summary>
    public abstract class GameRunEventFilterData : GameData
    {
        public enum EFilterBehavior
        {
            /// <summary>One filter passing is enough.</summary>
            Or,
            AllMustValidate
        }

        protected virtual Type EventType => typeof(GameRunEvent);

        public virtual bool IsEventValid(GameRunEvent evt)
        {
            return evt != null && EventType.IsInstanceOfType(evt);
        }
    }
}
