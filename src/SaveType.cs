/// <summary>
/// The copy of the save that the player keeps when the local and the cloud saves differ.
/// </summary>
public enum SaveType
{
    LOCAL,
    REMOTE
}
