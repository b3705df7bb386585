/// <summary>
/// Ids of the input actions that the elevator and codex menus read.
/// </summary>
public enum GameActionEnum
{
    CancelMenu = 1,
    SelectH = 2,
    SelectV = 6,
    SelectLeftTab = 7,
    SelectRightTab = 8
}
