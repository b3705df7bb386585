namespace Magic.GPE.Link
{
    /// <summary>
    /// What a linked object hands on to the objects it is linked to.
    /// </summary>
    public class MagicEvent
    {
        public MagicEventName eventName;
        public bool canSendEvent;
    }
}
