/*
 * A game action that works only when called by a MagicBehavior whose controller has a ManaManager.
 * It asks a DeathApprenticeManaBarUI mana bar to disable its enlarge effect temporarily for
 * disableTime; other callers and bar types do nothing.
 */
using System;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Packages.MagicLoading.Runtime.Loading.Extensions;
using UnityEngine;
using UnityEngine.Serialization;


public class DisableManaBarEnlargeAction : GameAction
{
    public float disableTime = 0.6f;

    public override void Action(MonoBehaviour actionCaller)
    {
        MagicBehavior magicBehavior;
        if (actionCaller is MagicBehavior)
        {
            magicBehavior = actionCaller as MagicBehavior;
        }
        else
        {
            return;
        }

        ManaManager manaManager = null;
        if (magicBehavior.controller.TryGetSpecificBehavior(out manaManager))
        {
            (manaManager.manaBar as DeathApprenticeManaBarUI)?.DisableTemporarilyEnlargeAction(disableTime);
        }
    }
}
