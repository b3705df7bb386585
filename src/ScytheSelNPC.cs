/*
 * Opens the scythe selection menu, either through normal input or automatically when the player
 * touches autoInputCollider. In NORMAL mode the whole controller object is switched off while
 * fewer than three runs have been played. After the first close, automatic opening is turned off,
 * the input listener object is turned on, and later openings allow cancel.
 */
using Magic.Gameplay.Extensions;
using PassivesDisplay;
using UnityEngine;
using UnityEngine.Serialization;

public class ScytheSelNPC : GameplayNPC<GameplayNPCData>
{
    public ScytheSelectionModuleUI scytheUI;
    public Animator artAnimator;
    public CollidingEnumerator autoInputCollider;

    public enum EBehaviour
    {
        NORMAL,
        DEBUG
    }

    public EBehaviour gpeBehaviour = EBehaviour.NORMAL;
    
    private PauseMenu pauseMenu;
    /// <summary>
    /// Looks up the pause menu on first access and caches it for later calls.
    /// </summary>
    public PauseMenu MyPauseMenu { get
    {
        if (pauseMenu == null)
            pauseMenu = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        return pauseMenu;
    }}

    protected override void RetrieveMenuModule()
    {
        MenuModule = scytheUI;
    }

    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();
        // With runCount 2 the NPC is hidden and with 3 it stays; DEBUG mode keeps it active at any
        // run count.
        if (PersistentGameData.instance.allData.runCount < 3 && gpeBehaviour == EBehaviour.NORMAL)
        {
            DisableGPE();
        }
    }

    private void DisableGPE()
    {
        controller.gameObject.SetActive(false);
    }


    protected override void OnNearNPC(GameObject obj, Collider2D col)
    {
        Data.onNearActions.Execute(this);
        artAnimator.SetTrigger("Open");
    }

    protected override void RegisterCollidingEvents(bool register)
    {
        base.RegisterCollidingEvents(register);
        if (isCloseCollider == null) return;
        if (register)
        {
            // Auto-open is paired with the base collider registration, so it is added and removed
            // together with it.
            autoInputCollider.StartCollidingEvent += AutoInput;
        }
        else
        {
            autoInputCollider.StartCollidingEvent -= AutoInput;
        }
    }

    

    protected void AutoInput(GameObject obj, Collider2D col)
    {
        OnInputListenerPressed(PlayerSpawner.GetFirstPlayer());
    }

    bool firstChoicePassed = false;
    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);
        // The first opening cannot be cancelled, because firstChoicePassed only becomes true in
        // OnMenuClose.
        scytheUI.EnableCancel = firstChoicePassed;
        MenuModule.DisplayUI();
        if (MyPauseMenu.IsPaused) return;
        MyPauseMenu.DisableInput = true;
    }

    protected override void OnMenuClose()
    {
        MyPauseMenu.DisableInput = false;
        // The menu counts as validated only if the scythe was actually changed.
        HasValidateMenu = scytheUI.HasChangeScythe;
        autoInputCollider.gameObject.SetActive(false);
        inputListener.gameObject.SetActive(true);
        firstChoicePassed = true;
        base.OnMenuClose();
    }
}
