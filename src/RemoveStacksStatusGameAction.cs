/*
 * Removes stacks from the status that last called its status manager, either a set amount or all
 * of them, right away or after one fixed frame. A caller that is not a status manager only logs an
 * error.
 */
using Magic.Helpers;

using UnityEngine;

public class RemoveStacksStatusGameAction : GameAction
{
    public override void Action (MonoBehaviour actionCaller)
    {
        if (actionCaller is StatusBehavior statusManager)
        {
            if(waitOneFrame)
            {
                // LastCallingStatus is read when the delayed call runs, not when the action fires.
                MagicUtility.RunAfterOneFixedFrame(() => EffectiveRemoveStacks(statusManager));
            }
            else
            {
                EffectiveRemoveStacks(statusManager);
            }
        }
        else
        {
            MagicDebug.DebugLogError("Can't execute action from a non status behavior !", this);
        }
    }

    public int amount;
    public bool removeAllStacks;
    public bool waitOneFrame;

    public void EffectiveRemoveStacks(StatusBehavior statusManager)
    {
        if (removeAllStacks)
        {
            statusManager.LastCallingStatus.RemoveStack(statusManager.LastCallingStatus.NbStacks);
        }
        else
        {
            statusManager.LastCallingStatus.RemoveStack(amount);
        }
    }
}
