/// <summary>The Rewired actions of the menus.</summary>
public enum EMenuInput
{
    MoveX = RewiredActions.UIHorizontal,
    MoveY = RewiredActions.UIVertical,
    Submit = RewiredActions.UIValidate,
    Cancel = RewiredActions.UICancel,
    LeftTab = RewiredActions.UIPrevious,
    RightTab = RewiredActions.UINext
}
