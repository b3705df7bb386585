/*
 * Resets the dash cooldown on the caller's controller. A caller that is not a MagicBehavior, or
 * that has no ClassicDashHandler, is ignored without an error.
 */
using UnityEngine;

public class RefreshDashCooldownGameAction : GameAction
{
    public override void Action(MonoBehaviour actionCaller)
    {
        RefreshDashCD(actionCaller);
    }

    private void RefreshDashCD(MonoBehaviour actionCaller)
    {
        ClassicDashHandler repeatedDash = default;

        if (actionCaller is MagicBehavior mb && mb.controller.TryGetSpecificBehavior(out repeatedDash))
        {
            repeatedDash.ResetDashCD();
        }
    }
}
