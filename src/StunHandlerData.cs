/// <summary>
/// A stun shield: hits lower it, at zero the controller is stunned for stunTimeWhenBreak seconds;
/// it regrows by naturalRegenAmount each fixed step timeBeforeNaturalRegen seconds after the last
/// hit, or by breakedRegenAmount after a stun, and each stun raises its cap by bonusShieldAmountPerStunState.
/// </summary>
public class StunHandlerData : GameData
{
    public HandleFloat StunShieldHandle = new HandleFloat(10f, nameof(StunShieldHandle), typeof(StunHandler));
    public float bonusShieldAmountPerStunState;
    public float naturalRegenAmount = 0.05f;
    public float breakedRegenAmount = 0.2f;
    public float timeBeforeNaturalRegen = 2f;
    public float stunTimeWhenBreak = 2f;
}
