/// <summary>
/// Rewired action ids (RewiredActions) of the input actions that the before-elevator menu reads.
/// </summary>
public enum ECustomAction
{
    UI_BACK = RewiredActions.UICancel,
    UI_REROLL = RewiredActions.UIXmenu,
    UI_PAUSE = RewiredActions.Pause
}
