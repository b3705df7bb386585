/*
 * Connects an NPC interaction to a PermaUpgradesUI menu. Enabling links the UI back to this NPC,
 * and RetrieveMenuModule hands that UI to the base class as its menu. Opening shows the menu,
 * hides the player's other UI, blocks pause-menu and NPC input, and activates the camera lock.
 * OnMenuClose undoes each of those changes, so opening and closing must run as a pair.
 */
using DG.Tweening;
using MDS.Pooling;
using UnityEngine;
using Magic.UI;
using Magic.Helpers;
using RewiredWrapper;
using Rewired;
using NaughtyAttributes;
using Magic.MessagingSystem;

public class GPE_PermaUpgrade : GameplayNPC<GameplayNPCData>
{
    public PermaUpgradesUI permaUpgradeUI;

    public LockCameraActivable influenceTarget;

    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();

        permaUpgradeUI.parent = this;
    }

    protected override void RetrieveMenuModule()
    {
        MenuModule = permaUpgradeUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);

        PauseMenu p = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;

        // The base DisplayNPCMenu call above still runs when the game is paused; only the menu and
        // input changes below are skipped.
        if (p.IsPaused)
            return;

        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerUIBehavior>(out var menu))
        {
            menu.ShowHideAllUI(false);
        }

        permaUpgradeUI.DisplayUI(true);
        permaUpgradeUI.enabled = true;
        p.DisableInput = true;
        inputListener.enabled = false;
        influenceTarget.Activate();
    }

    protected override void OnMenuClose()
    {
        base.OnMenuClose();

        inputListener.enabled = true;
        (SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu).DisableInput = false;
        influenceTarget.Deactivate();

        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerUIBehavior>(out var menu))
        {
            menu.ShowHideAllUI(true);
        }
    }

}
