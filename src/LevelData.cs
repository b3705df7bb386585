/// <summary>
/// The messages a level sends through the EventManager.
/// </summary>
public enum LevelData
{
    LEVEL_EXIT
}
