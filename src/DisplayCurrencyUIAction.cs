/*
 * Looks up the currency UI, first through the caller's PlayerUIBehavior and then, if none is
 * found, as the UI module named by currencyModuleName.
 */
using UnityEngine;

public class DisplayCurrencyUIAction : GameAction
{
    public float displayTime = 3;

    public string currencyModuleName = "HUD_Currency";

    public override void Action(MonoBehaviour actionCaller)
    {
        DeathApprenticeCurrencyUI ui = null;

        PlayerUIBehavior behavior = null;

        if ((actionCaller as MagicBehavior).controller.TryGetSpecificBehavior<PlayerUIBehavior>(out behavior))
        {
            ui = behavior.CurrencyUI;
        }

        if (!ui)
        {
            var module = Magic.UI.UIModuleManager.singleton.GetModule(currencyModuleName);
            // The cast yields null when the module exists but is not a DeathApprenticeCurrencyUI.
            ui = module ? module as DeathApprenticeCurrencyUI : null;
        }
    }
}
