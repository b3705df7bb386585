using Magic.Helpers;

/// <summary>
/// The messages an elevator sends through the EventManager, with the chosen chunk's category as
/// sender. A chunk choice is the event that the analytics count as ChunkChoosed.
/// </summary>
public static class ELEVATOR_ACTION
{
    public const EventManager.Event SELECT_A_CHUNK = EventManager.Event.ChunkChoosed;
}
