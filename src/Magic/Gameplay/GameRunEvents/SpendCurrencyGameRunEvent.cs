namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// value is the amount spent.
    /// </summary>
    public class SpendCurrencyGameRunEvent : GameRunEvent
    {
        public int collectibleType;

        public SpendCurrencyGameRunEvent(int value, int collectibleType) : base(value)
        {
            this.collectibleType = collectibleType;
        }
    }
}
