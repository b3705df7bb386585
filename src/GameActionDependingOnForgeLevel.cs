/*
 * Runs one group of game actions chosen by the level of the weapon that the caller's player last
 * used. The list is searched from its end, and the first entry whose level is at or below the
 * current level is taken, so entries are read as ordered by ascending level.
 */
using System.Collections.Generic;
using UnityEngine;


public class GameActionDependingOnForgeLevel : GameAction
{
    /// <summary>
    /// Pairs a minimum weapon level with the actions that run when this entry is selected.
    /// </summary>
    [System.Serializable]
    public class GameActionByLevel
    {
        public int level;

        public List<GameAction> gameActions = new List<GameAction>();
    }

    /// The list of the action we want to execute depending on the weapon level
    public List<GameActionByLevel> listActions = new List<GameActionByLevel>();

    public override void Action(MonoBehaviour actionCaller)
    {
        if (listActions.Count == 0)
        {
            return;
        }

        //First get the concerned targets
        if (actionCaller is MagicBehavior)
        {
            MagicBehavior magicB = actionCaller as MagicBehavior;

            PlayerMeleeFightComponent player = null;

            if (magicB.controller.TryGetSpecificBehavior(out player))
            {
                // Stays 0 when the last used weapon matches none of the three equipped slots.
                int currentLevel = 0;

                if (player.LastUsedWeapon == player.CurrentNormalWeaponFlag)
                {
                    currentLevel = player.CurrentNormalWeapon.level;
                }
                else if (player.LastUsedWeapon == player.CurrentAdditional1WeaponFlag)
                {
                    currentLevel = player.CurrentAdditionalWeapon1.level;
                }
                else if (player.LastUsedWeapon == player.CurrentAdditional2WeaponFlag)
                {
                    currentLevel = player.CurrentAdditionalWeapon2.level;
                }

                //we loop inversely to get the last possible value
                List<GameAction> listGameActions = null;

                // Example: with entries at levels 0, 2 and 4 and a currentLevel of 3, the level-4
                // entry is skipped and the level-2 entry is chosen.
                for (int j = listActions.Count - 1; j >= 0; j--)
                {
                    if (listActions[j].level <= currentLevel)
                    {
                        listGameActions = listActions[j].gameActions;
                        break;
                    }
                }

                // The PlayerMeleeFightComponent is passed as the caller of the chosen actions.
                listGameActions.Execute(player);
            }

        }
    }
}
