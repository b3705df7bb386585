/*
 * Lets the player open a shortcut-teleport radial menu by holding a button while grounded in
 * normal movement, and locks the menu out during combat. OnFixedUpdate scans for nearby "Enemy"
 * controllers at a fixed interval and clears isActive when any of them is in an Attack or Combat
 * state; isActive is restored after enough time with no enemies found. Update reads the button
 * each frame and, once it has been held long enough, either opens the menu or runs the enemy-near
 * actions. OnTPActivated plays feedback, can flag the "BACK" shortcut for removal and spawn a new
 * one at the departure point, and returns the player to normal movement after a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.StateMachine;
using Magic.UI;
using Rewired;
using UnityEngine;

public class ShortcutManager : MagicBehavior, IOnEnable, IOnDisable, IOnFixedUpdate
{
    #region Public Fields

    public ShortcutManagerData data;
    public List<GPE_Shortcut> ShortcutList { get; set; } = new List<GPE_Shortcut>();
    public GameAction[] ToDoOnTeleport;
    public GameAction[] ToDoOnArriving;
    public PlayerDeathApprenticeControllableController player;
    public PlayerControllerAnimation anim;
    public MagicAsset previousPositionTpPrefab;

    #endregion


    #region Private Fields

    /// <summary>
    /// False while nearby enemies are fighting. It decides whether a long hold opens the menu or
    /// shows the in-combat message.
    /// </summary>
    private bool isActive = true;

    /// <summary>
    /// Fixed time gathered toward the next enemy scan.
    /// </summary>
    private float countdown;
    /// <summary>
    /// Time spent inactive with no enemies in range, counted toward delayAfterCombat.
    /// </summary>
    private float countdownForDelay;

    /// <summary>
    /// Set on teleport. The flagged shortcut is removed and returned to the pool only the next time
    /// the menu opens.
    /// </summary>
    private bool shouldRemoveTP;
    private GPE_Shortcut tpToRemove;

    private List<MagicCustomController> ennemies = new List<MagicCustomController>();

    /// <summary>
    /// firstPress is true from the frame the button goes down until the hold threshold is first
    /// reached or the button is released.
    /// </summary>
    private bool buttonPressed;
    private float buttonPressedDuration;
    private bool firstPress;

    private int animName = Animator.StringToHash("ShortcutTeleport");

    #endregion


    #region UI

    private DAShortcutRadialMenuUI radialMenu;
    public bool IsMenuDisplayed { get; set; }

    /// <summary>
    /// Looks up the module by name and caches it. The lookup is tried again on each access while it
    /// returns null.
    /// </summary>
    public DAShortcutRadialMenuUI RadialMenu
    {
        get
        {
            if (radialMenu == null)
            {
                radialMenu = UIModuleManager.singleton.GetModule("ShortcutMenu") as DAShortcutRadialMenuUI;
            }

            return radialMenu;
        }
    }

    #endregion


    #region Private Methods

    private void Update()
    {
        // Outside grounded NormalMovement the whole method is skipped, which leaves the hold state
        // and any open menu as they were.
        if (player.Statemachine.IsStateActive("NormalMovement") && player.groundCheck.IsGrounded)
        {
            if (ReInput.players.Players[0].GetButton(RewiredActions.OpenShortcut))
            {
                if (!buttonPressed)
                {
                    firstPress = true;
                }

                buttonPressed = true;
            }
            else
            {
                buttonPressed = false;
                buttonPressedDuration = 0;
                firstPress = false;
            }

            if (buttonPressed)
            {
                // When the manager is active but the game is paused, any open menu is hidden and
                // the hold is dropped. buttonPressedDuration is not reset here.
                if (isActive && PauseManager.IsPaused)
                {
                    if (IsMenuDisplayed)
                        RadialMenu.HideUI();

                    buttonPressed = false;
                    return;
                }

                // If combat locks the manager while the menu is open, the menu is hidden.
                if (!isActive && IsMenuDisplayed)
                {
                    RadialMenu.HideUI();
                    return;
                }

                // The check uses the duration from before this frame's delta is added. In combat
                // the message runs once per hold, because firstPress is cleared after the
                // threshold.
                if (!IsMenuDisplayed && buttonPressedDuration >= data.durationToPress)
                {
                    if (isActive)
                    {
                        OnMenuCalled();
                        IsMenuDisplayed = true;
                    }
                    else if (firstPress)
                    {
                        DisplayInCombatTPMessage();
                    }

                    firstPress = false;
                }

                buttonPressedDuration += Time.deltaTime;
            }
            else
            {
                if (IsMenuDisplayed)
                {
                    // Releasing the button closes the menu with HideUI(false), while the cancel
                    // paths above use the default argument.
                    RadialMenu.HideUI(false);
                    buttonPressed = false;
                }
            }
        }
    }

    private void OnMenuCalled()
    {
        // Performs the removal deferred from OnTPActivated before the menu is shown.
        if (shouldRemoveTP)
        {
            ShortcutList.Remove(tpToRemove);
            PoolManager.Release(tpToRemove.controller.pooled);
            shouldRemoveTP = false;
        }

        List<GpeTeleporter> listTP = new List<GpeTeleporter>();

        foreach (GpeTeleporter teleporter in TeleporterManager.singleton.GetTeleporterList())
        {
            if (teleporter != null)
            {
                if (teleporter.idReference == "Shortcut")
                {
                    listTP.Add(teleporter);
                }
            }
        }


        // Fetches the module again, places it at this manager's position, then activates and
        // displays it. It logs a message if the module cannot be found.
        var radianUI = UIModuleManager.singleton.GetModule("ShortcutMenu") as DAShortcutRadialMenuUI;

        if (radianUI != null)
        {
            radianUI.SetupOnDisplay();
            radianUI.transform.position = transform.position;
            radianUI.gameObject.SetActive(true);
            radianUI.DisplayUI();

            return;
        }

        Debug.Log("Problem with getting the Shortcut UI module !");
    }

    public void OnFixedUpdate()
    {
        // The step that runs a scan adds no time, so scans come about once every checkEvery plus
        // one fixed step.
        if (countdown >= data.checkEvery)
        {
            GetAllControllerInRange();
            CheckEnemiesState();

            countdown = 0;
        }
        else
        {
            countdown += Time.fixedDeltaTime;
        }

        // countdownForDelay grows only while inactive with no enemies in range, and it is not
        // reset when enemies come back. Separate empty stretches therefore add up toward
        // delayAfterCombat.
        if (ennemies.Count <= 0 && !isActive)
        {
            countdownForDelay += Time.fixedDeltaTime;

            if (countdownForDelay >= data.delayAfterCombat)
            {
                countdownForDelay = 0;
                isActive = true;
            }
        }
    }

    private void GetAllControllerInRange()
    {
        ennemies.Clear();

        List<MagicCustomController> all = new List<MagicCustomController>();

        // The search is centred on the first spawned player's controller, not on this component.
        // Only controllers of type "Enemy" are kept.
        all = RegisterControllerHandler.singleton.GetAllControllerInRadius(data.range,
            PlayerSpawner.GetFirstPlayer().controller.transform.position, false);

        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].controllerType == "Enemy")
            {
                ennemies.Add(all[i]);
            }
        }
    }

    private void CheckEnemiesState()
    {
        // This only switches isActive off; switching it back on is left to the delay in
        // OnFixedUpdate. Enemies without a StateMachine are ignored.
        if (ennemies.Count > 0 && isActive)
        {
            for (int i = 0; i < ennemies.Count; i++)
            {
                StateMachine state = null;

                if (ennemies[i].TryGetSpecificBehavior(out state))
                {
                    if (state.IsStateActive("Attack") || state.IsStateActive("Combat"))
                    {
                        isActive = false;
                    }
                }
            }
        }
    }

    public void DisplayInCombatTPMessage()
    {
        for (int i = 0; i < data.enemyNearGameAction.Length; i++)
        {
            data.enemyNearGameAction[i].Action(this);
        }
    }


    public void AddShortCutToList(GPE_Shortcut shortcut)
    {
        ShortcutList.Add(shortcut);
    }

    public void RemoveShortCutToList(GPE_Shortcut shortcut)
    {
        if (ShortcutList.Contains(shortcut))
        {
            ShortcutList.Remove(shortcut);
        }
    }

    /// <summary>
    /// Puts the player into the Wait state and plays the teleport feedback before telling the
    /// target shortcut to teleport. A back shortcut is created, and any "BACK" shortcut flagged for
    /// removal, only when the current room category is not listed in data.roomCategories.
    /// </summary>
    public void OnTPActivated(GPE_Shortcut shortcutRef, float TPdelay)
    {
        anim.PlayAnim(animName);
        player.Statemachine.TransitionTo("Wait");

        OnTeleportFeedback();

        shortcutRef.OnTeleportToShortcut();

        bool roomCategoryIsValid = true;

        // Without a RoomChangeDetector the room category counts as valid.
        if (controller.TryGetSpecificBehavior(out RoomChangeDetector roomChangeDetector))
        {
            for (int i = 0; i < data.roomCategories.Count; i++)
            {
                if (data.roomCategories[i] == roomChangeDetector.myRoom.roomCategory)
                {
                    roomCategoryIsValid = false;
                    break;
                }
            }
        }

        if (roomCategoryIsValid)
        {
            // If several shortcuts are named BACK, only the last one in the list stays flagged.
            foreach (GPE_Shortcut tp in ShortcutList)
            {
                if (tp != null)
                {
                    if (tp.teleporterName == "BACK")
                    {
                        shouldRemoveTP = true;
                        tpToRemove = tp;
                    }
                }
            }
        }

        if (TPdelay > 0)
        {
            if (roomCategoryIsValid)
            {
                // The back shortcut is spawned after TPdelay, at the controller's position at that
                // moment.
                MagicUtility.RunAfter(() => { addNewTPBack(); }, TPdelay);
            }

            // Arrival comes one second after TPdelay, or after one second when TPdelay is 0 or
            // negative.
            MagicUtility.RunAfter(() => { OnArrivingTeleport(); }, TPdelay + 1f);
        }
        else
        {
            if (roomCategoryIsValid)
            {
                addNewTPBack();
            }

            MagicUtility.RunAfter(() => { OnArrivingTeleport(); }, 1f);
        }
    }

    /// <summary>
    /// Spawns the prefab from the pool one unit above the controller and registers its
    /// GPE_Shortcut, if it has one.
    /// </summary>
    private void addNewTPBack()
    {
        var newBackTP = PoolManager.InstantiateAtPos(previousPositionTpPrefab,
            controller.transform.position + Vector3.up, Quaternion.identity);

        if (newBackTP.Item1.GetComponent<MagicCustomController>()
            .TryGetSpecificBehavior(out GPE_Shortcut shortcutScript))
        {
            AddShortCutToList(shortcutScript);
        }
    }

    private void OnTeleportFeedback()
    {
        // Null entries in the array are skipped.
        for (int i = 0; i < ToDoOnTeleport.Length; i++)
        {
            if (ToDoOnTeleport[i])
            {
                ToDoOnTeleport[i].Action(this);
            }
        }
    }

    private void OnArrivingTeleport()
    {
        // The player returns to NormalMovement before the arrival actions run.
        player.Statemachine.TransitionTo("NormalMovement");

        for (int i = 0; i < ToDoOnArriving.Length; i++)
        {
            if (ToDoOnArriving[i])
            {
                ToDoOnArriving[i].Action(this);
            }
        }
    }

    #endregion


    #region Public Methods

    public void OnEnableBehavior()
    {
    }

    public void OnDisableBehavior()
    {
    }

    #endregion



    #region Protected Methods

    protected override void LinkAllDependencies()
    {
        // The player is found among the children only when it is not assigned.
        if (player == null)
        {
            player = controller.GetComponentInChildren<PlayerDeathApprenticeControllableController>();
        }
    }

    #endregion
}
