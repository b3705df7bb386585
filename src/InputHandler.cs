public static class InputHandler
{
    /// <summary>
    /// The inputs of the menus opened in gameplay. The ...Gameplay buttons and axes are Rewired
    /// action ids; ChangeMenuCategory... are input types (DA_InputType) read through a player's handler.
    /// </summary>
    public enum InputTypeEnum
    {
        Button4Gameplay = RewiredActions.Validate,
        Button5Gameplay = RewiredActions.Interact,
        RadialSelectGameplayHorizontal = RewiredActions.Horizontal,
        RadialSelectGameplayVertical = RewiredActions.Vertical,
        DialogScroll = RewiredActions.UIVerticalRight,
        ChangeMenuCategoryLeftGameplay = DA_InputType.UIPrevious,
        ChangeMenuCategoryRightGameplay = DA_InputType.UINext
    }
}
