/// <summary>
/// Instant effect that adds its globalModifier to the GlobalDataModifierManager on every Apply,
/// whatever onStart says; its UI text is the modifier's description.
/// </summary>
public class GlobalModifierInstantEffectData : InstantEffectData
{
    public GlobalDataModifier globalModifier;

    public override void Apply( MagicCustomController playerController, bool onStart )
    {
        SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier( globalModifier );
    }

    public override string GetUIText()
    {
        return globalModifier.description;
    }
}
