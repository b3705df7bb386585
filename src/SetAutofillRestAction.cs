/*
 * Switches automatic gauge filling on or off, at a per-second rate, on the first player's
 * RestingWeaponBehavior, and logs an error when the player has none.
 */
using UnityEngine;

public class SetAutofillRestAction : GameAction
{
    /// If will be auto filling
    public bool willAutoFill = true;
    /// The filling value by time
    public float autoFillValueBySeconds = 2;

    public override void Action(MonoBehaviour actionCaller)
    {
        // The first player's controller is passed in, so the controller case of
        // GetRestingWeaponBehavior is used; the caller appears only in the error message.
        RestingWeaponBehavior res = GetRestingWeaponBehavior(((MagicBehavior)PlayerSpawner.GetFirstPlayer()).controller);

        if (res != null)
        {
            res.SetAutoFilling(willAutoFill, autoFillValueBySeconds);
        }
        else
        {
            Magic.Helpers.MagicDebug.DebugLogError($"Can't execute {this.GetType()} game action on a non RestingWeaponBehavior! ", actionCaller);
        }
    }

    /// <summary>
    /// Accepts a MagicBehavior, searched through its controller, or a controller searched directly;
    /// any other type returns null.
    /// </summary>
    private RestingWeaponBehavior GetRestingWeaponBehavior(MonoBehaviour mono)
    {
        RestingWeaponBehavior res = null;

        if (mono is MagicBehavior)
        {
            MagicBehavior magicB = mono as MagicBehavior;
            magicB.controller.TryGetSpecificBehavior<RestingWeaponBehavior>(out res);
        }
        else if (mono is MagicCustomController)
        {
            MagicCustomController controller = mono as MagicCustomController;
            controller.TryGetSpecificBehavior<RestingWeaponBehavior>(out res);
        }

        return res;
    }
}
