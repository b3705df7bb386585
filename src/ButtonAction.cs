/// <summary>The Rewired actions of the in-game shop.</summary>
public enum ButtonAction
{
    UI_ADVANCE = RewiredActions.UIValidate,
    UI_CANCEL = RewiredActions.UICancel,
    SHOP_NAVIGATION_AXIS = RewiredActions.UIHorizontal
}
