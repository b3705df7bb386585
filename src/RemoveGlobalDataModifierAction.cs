using UnityEngine;

/// <summary>
/// Takes its modifier out of the global modifiers.
/// </summary>
public class RemoveGlobalDataModifierAction : GameAction
{
    public GlobalDataModifier modifier;

    public override void Action(MonoBehaviour actionCaller)
    {
        SingletonMagic<GlobalDataModifierManager>.singleton?.RemoveModifier(modifier);
    }
}
