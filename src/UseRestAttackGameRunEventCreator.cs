using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Creator of the event when a player use a rest attack
/// Can be called manually by a FightComponent or Player object or by a gameRunEvent
/// </summary>
public class UseRestAttackGameRunEventCreator : GameRunEventCreator
{

    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        return new UseRestAttackGameRunEvent(eventValue, GetWeaponUsedFlag(actionCaller));
    }

    /// <summary>
    /// Returns null when no FightComponent is found, so the event then has no weapon flag.
    /// </summary>
    Flag GetWeaponUsedFlag(MonoBehaviour actionCaller)
    {
        // Can be called when the player use a rest attack
        if (actionCaller is FightComponent fightComponent)
        {
            return fightComponent.fightCol.WeaponUsedFlag;
        }
        else if (actionCaller is MagicBehavior behavior)
        {
            FightComponent fight = null;
            // Any MagicBehavior on the same controller can stand in for the FightComponent itself.
            behavior.controller.TryGetSpecificBehavior<FightComponent>(out fight);
            if (fight != null)
            {
                return fight.fightCol.WeaponUsedFlag;
            }
            else
            {
                MagicDebug.DebugLogError($"{GetType()}: Can't get weapon used on something that has no FightComponent");
            }
        }
        return null;
    }
}
