/// <summary>
/// The three states a door can be in: idle, open or closed.
/// </summary>
public enum DoorState
{
    IDLE,
    OPEN,
    CLOSED
}
