/// <summary>
/// Input names of the menus and videos: MenuButton1/2 are input types (DA_InputType), the ESchema
/// enums are Rewired action ids, by input map.
/// </summary>
public static class DAInput
{
    public const int MenuButton1 = DA_InputType.Validate;
    public const int MenuButton2 = DA_InputType.Cancel;

    public static class ESchema
    {
        public enum Game
        {
            MoveX = RewiredActions.UIHorizontal,
            MoveY = RewiredActions.UIVertical,
            CameraZoom = RewiredActions.UIZoom,
            MapCenterPlayer = RewiredActions.UIYmenu
        }

        public enum Miscs
        {
            Submit = RewiredActions.UIValidate,
            Pause = RewiredActions.Pause
        }
    }
}
