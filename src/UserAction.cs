/// <summary>
/// Rewired action ids (RewiredActions) of the input actions that the save slot and scythe menus read.
/// </summary>
public enum UserAction
{
    Select = RewiredActions.UIValidate,
    Cancel = RewiredActions.UICancel,
    UI_Move_X = RewiredActions.UIHorizontal,
    RecordTraining = RewiredActions.UIXmenu
}
