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

        /// <summary>
        /// An event with value 0 whose description tells, in logs, what happened.
        /// </summary>
        public GenericGameRunEvent(string description, int genericEventIndex) : this(0, genericEventIndex)
        {
            this.description = description;
        }

        public string description;

        public override string ToString()
        {
            return description ?? Name;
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
