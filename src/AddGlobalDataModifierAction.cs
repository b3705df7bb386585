using UnityEngine;

/// <summary>
/// Adds its modifier to the global modifiers, so every handle it names reads the changed value.
/// </summary>
public class AddGlobalDataModifierAction : GameAction
{
    public GlobalDataModifier modifier;

    public override void Action(MonoBehaviour actionCaller)
    {
        SingletonMagic<GlobalDataModifierManager>.singleton?.AddModifier(modifier);
    }
}
