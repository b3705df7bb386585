namespace Magic.GPE.Link
{
    /// <summary>An object of a level linked to others: it sends them its events and receives theirs.</summary>
    public interface ILinkedObject
    {
        void ReceiveEvent(MagicEvent magicEvent);
        MagicEvent SendEvent();
        void Connect(ILinkedObject connectedObject);
    }
}
