/// <summary>
/// Rewired action ids (RewiredActions) of the input actions that the elevator and codex menus read.
/// </summary>
public enum GameActionEnum
{
    CancelMenu = RewiredActions.UICancel,
    SelectH = RewiredActions.UIHorizontal,
    SelectV = RewiredActions.UIVertical,
    SelectLeftTab = RewiredActions.UIPrevious,
    SelectRightTab = RewiredActions.UINext
}
