/*
 * Showroom NPC that opens the weapon showroom menu when used and restores the player's UI and
 * input when the menu closes. Before opening, it hands the UI its behaviour mode, weapon visual
 * and animator, because filling the first tab already reads them. It then locks the camera target
 * and blocks pause-menu input. OnMenuClose undoes each of these steps.
 */
using UnityEngine;
using Magic.Helpers;

public class WeaponShowRoom_NPC : GameplayNPC<GameplayNPCData>
{
    #region ENUM
    /// <summary>
    /// DEBUG shows every weapon as unlocked and enables level selection in the UI.
    /// </summary>
    public enum EBehaviour 
    {
        NORMAL,
        DEBUG,
    }
    #endregion

    #region VARIABLES
    public WeaponShowRoomUI showRoomUI;
    public LockCameraActivable influenceTarget;
    public WeaponVisualBehavior weaponVisual;
    public Animator anim;

    public EBehaviour gpeBehaviour;
    #endregion

    #region METHODS

    //at load
    protected override void RetrieveMenuModule()
    {
        base.RetrieveMenuModule();
        MenuModule = showRoomUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);
        
        PauseMenu pauseMenu = Magic.UI.UIModuleManager.singleton.GetModule(nameof(PauseMenu)) as PauseMenu;
        // The base menu display has already run when a paused game aborts here, so none of the
        // showroom setup below happens in that case.
        if (pauseMenu.IsPaused)
            return;

        PlayerUIBehavior uiBehaviour = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref uiBehaviour))
        {
            if(uiBehaviour.CurrencyUI)
            {
                uiBehaviour.CurrencyUI.HideUI(true);
            }
        }

        // These assignments come before DisplayUI, whose FillCategory and SelectWeapon read
        // GPEBehaviour and weaponVisual.
        showRoomUI.GPEBehaviour = gpeBehaviour;

        showRoomUI.weaponVisual = weaponVisual;
        showRoomUI.GPEAnimator = anim;
        weaponVisual.gameObject.SetActive(true);

        showRoomUI.DisplayUI(false);
        showRoomUI.enabled = true;

        anim.SetTrigger("Open");
        // One frame after Open is set, any pending Switch trigger is cleared.
        MagicUtility.RunNextFrame(() => anim.ResetTrigger("Switch"));

        // Input stays blocked until OnMenuClose re-enables the listener and pause-menu input.
        pauseMenu.DisableInput = true;
        inputListener.enabled = false;
        influenceTarget.Activate();
    }
    
    protected override void OnMenuClose()
    {
        EnableInputListener();
        (Magic.UI.UIModuleManager.singleton.GetModule(nameof(PauseMenu)) as PauseMenu).DisableInput = false;
        weaponVisual.gameObject.SetActive(false);

        influenceTarget.Deactivate();

        anim.SetTrigger("Close");
        anim.ResetTrigger("Switch");

        PlayerUIBehavior uiBehaviour = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref uiBehaviour))
        {
            if (uiBehaviour.CurrencyUI)
            {
                uiBehaviour.CurrencyUI.DisplayUI(true);
            }
        }
    }

    public void EnableInputListener()
    {
        inputListener.enabled = true;
    }

    /// <summary>
    /// Any reference left unset in the inspector is found by searching the whole hierarchy under
    /// the controller's root. Each search takes the first matching component.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if (showRoomUI == null)
        {
            showRoomUI = controller.transform.root.GetComponentInChildren<WeaponShowRoomUI>();
        }

        if (influenceTarget == null)
        {
            influenceTarget = controller.transform.root.GetComponentInChildren<LockCameraActivable>();
        }

        if (weaponVisual == null)
        {
            weaponVisual = controller.transform.root.GetComponentInChildren<WeaponVisualBehavior>();
        }

        if (anim == null)
        {
            anim = controller.transform.root.GetComponentInChildren<Animator>();
        }
    }

    #endregion
}
