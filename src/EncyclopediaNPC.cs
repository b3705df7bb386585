/*
 * NPC whose menu is the encyclopedia module: opening it hides the player UI, blocks pause menu
 * input and the NPC's own input listener, and locks the camera; closing reverses each of these
 * steps.
 */
using Magic.UI;
using UnityEngine;

public class EncyclopediaNPC : GameplayNPC<GameplayNPCData>
{
    public EncyclopediaModuleUI encycloModuleUI;
    public LockCameraActivable influenceTarget;
    public CollidingEnumerator colEnumerator;
    bool isSpawned;

    protected override void RetrieveMenuModule()
    {
        base.RetrieveMenuModule();

        // Replaces whatever the base set, so the encyclopedia UI is the module used.
        MenuModule = encycloModuleUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);

        PauseMenu pausingMenuModule = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        // Base menu handling has already run; while the game is paused none of the steps below
        // happen.
        if (pausingMenuModule.IsPaused) return;

        PlayerUIBehavior ui = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out ui))
        {
            ui.ShowHideAllUI(false);
        }

        this.encycloModuleUI.DisplayUI(false);

        // Blocked so pausing cannot interrupt the open menu; OnMenuClose restores it.
        pausingMenuModule.DisableInput = true;
        this.inputListener.enabled = false;

        this.influenceTarget.Activate();
    }

    protected override void OnMenuClose()
    {
        this.EnableInputListener();

        PauseMenu pausingMenuModule = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        pausingMenuModule.DisableInput = false;
        this.influenceTarget.Deactivate();

        PlayerUIBehavior ui = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out ui))
        {
            ui.ShowHideAllUI(true);
        }
    }

    public void EnableInputListener()
    {
        this.inputListener.enabled = true;
    }
}
