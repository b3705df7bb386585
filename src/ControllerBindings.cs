/// <summary>The Rewired actions of the partner's buttons.</summary>
public enum ControllerBindings
{
    PARTNER_SPECIAL = RewiredActions.UICancel
}
