namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Something that happened during a run, sent through GameRunManager.SendGameRunEvent to the
    /// listeners registered under its Name.
    /// </summary>
    public abstract class GameRunEvent
    {
        public int value;

        public GameRunEvent(int value)
        {
            this.value = value;
        }

        /// <summary>
        /// The name that [GameRunEvent] fields hold: the name of the event's class.
        /// </summary>
        public virtual string Name => GetType().Name;
    }
}
