/*
 * Records a currency pickup during a run, carrying which collectible was collected alongside the
 * amount in value.
 */
namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// value is the amount collected.
    /// </summary>
    public class CurrencyCollectedGameRunEvent : GameRunEvent
    {
        public int collectibleType;

        /// <summary>
        /// Listeners registered under "CurrencyCollectedGameRunEvent" receive this event, since
        /// Name defaults to the class name.
        /// </summary>
        public CurrencyCollectedGameRunEvent(int value, int collectibleType) : base(value)
        {
            this.collectibleType = collectibleType;
        }
    }
}
