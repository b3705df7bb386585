/*
 * Shared settings for damage-boost statuses: a flat bonus handle defaulting to 10, the stack fade
 * time, the reset-on-hit and per-attack modifier switches, and the start, end and ongoing boost
 * actions.
 */
using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public abstract class ModifyDamageStatuData : GenericStatusData
{
    public float timeBeforeEffectFade;

    [HandlePreviousName("bonusDamage")]
    public HandleFloat bonusDamageHandle = new HandleFloat(10f, "bonusDamage" , typeof(ModifyDamageStatuData));
    public bool resetEffectAfterBonusApplied;
    public bool useTemporaryAtkModifierInstead;

    public GameAction[] toDoStartBoost;

    public GameAction[] toDoEndBoost;

    public UpdatableGameActionGroup updatableGameactionDuringBoost;
}
