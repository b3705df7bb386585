/*
 * Turns player control on or off through the pause manager's menu input rule, either at once or
 * after a delay.
 */
using Magic.Helpers;
using UnityEngine;

/// Action that set control for player
public class GivePlayerControlGameAction : GameAction
{
    public bool activateControl = true;
    public float delay;

    public override void Action(MonoBehaviour actionCaller)
    {
        if (delay > 0)
        {
            MagicUtility.RunAfter(() =>
            {
                // The rule is the inverse of control, so activateControl true passes false.
                DAPauseManager.singleton.EnableMenuInputRule(!activateControl);
            }, delay);
        }
        else
        {
            DAPauseManager.singleton.EnableMenuInputRule(!activateControl);
        }

    }
}
