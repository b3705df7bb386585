/*
 * An NPC whose menu and on-approach module are its recycleMenuUI; opening the menu gives that UI a
 * reference back and turns off the NPC's input listener until EnableInputListener is called.
 */
using UnityEngine;
using Magic;
using Magic.Rendering;
using MagicUI;
using MagicPlatformSteam;
using Rewired;
using MDS.MagicSound;

public class RecycleNPC : GameplayNPC<GameplayNPCData>
{
    public RecycleMenuUI recycleMenuUI;

    protected override void RetrieveMenuModule()
    {
        base.RetrieveMenuModule();

        OnNearModule = recycleMenuUI;
        MenuModule = recycleMenuUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);

        recycleMenuUI.SetInteractMode(true, true);
        recycleMenuUI.RecycleNPC = this;
        this.inputListener.enabled = false;
    }

    public void EnableInputListener()
    {
        this.inputListener.enabled = true;
    }
}
