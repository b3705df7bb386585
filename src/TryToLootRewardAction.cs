using UnityEngine;
using Magic.Gameplay;
using System;
using Magic.Helpers;

// What: This action try to drop a reward for an entity.
// Why: This action drops rewards for dead enemies.
public class TryToLootRewardAction : GameAction
{
    /// <summary>
    /// Accepts either a controller or a behavior and uses its controller; any other caller is
    /// logged and ignored.
    /// </summary>
    public override void Action(MonoBehaviour actionCaller)
    {
        MagicCustomController controller = null;

        if (actionCaller is MagicCustomController)
        {
            controller = actionCaller as MagicCustomController;
        }
        else if (actionCaller is MagicBehavior)
        {
            controller = (actionCaller as MagicBehavior).controller;
        }

        if (controller == null)
        {
            MagicDebug.DebugLogError("There is no controller on action caller ! " + actionCaller.name, actionCaller);
            return;
        }

        RewardManager.singleton.TryToLootReward(controller);
    }
}
