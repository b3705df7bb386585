/// <summary>
/// Ids of the input actions that the before-elevator menu reads.
/// </summary>
public enum ECustomAction
{
    UI_BACK = 1,
    UI_REROLL = 4,
    UI_PAUSE = 5
}
