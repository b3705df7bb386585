namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// An event without data of its own, named by its entry in GenericGameRunEventList.
    /// </summary>
    public class GenericGameRunEvent : GameRunEvent
    {
        public int genericEventIndex;

        public GenericGameRunEvent(int value, int genericEventIndex) : base(value)
        {
            this.genericEventIndex = genericEventIndex;
        }

        public override string Name
        {
            get
            {
                var all = SingletonSerializedScriptableObject<GenericGameRunEventList>.Instance.all;
                return genericEventIndex >= 0 && genericEventIndex < all.Count ? all[genericEventIndex] : base.Name;
            }
        }
    }
}
