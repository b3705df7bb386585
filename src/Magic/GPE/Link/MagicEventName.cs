/*
 * Event names for linked gameplay elements; only activableEvent exists.
 */
namespace Magic.GPE.Link
{
    public enum MagicEventName
    {
        activableEvent
    }
}
