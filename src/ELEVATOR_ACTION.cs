/// <summary>
/// The messages an elevator sends through the EventManager, with the chosen chunk's category as
/// sender.
/// </summary>
public enum ELEVATOR_ACTION
{
    SELECT_A_CHUNK
}
