/// <summary>
/// Ids of the input actions that the save slot and scythe menus read.
/// </summary>
public enum UserAction
{
    Select = 0,
    Cancel = 1,
    UI_Move_X = 2,
    RecordTraining = 3
}
