/*
 * Drives a forge NPC that can be open or closed, and pairs a main forge with an optional secondary
 * one. On enable, the main forge finds the secondary's behaviour and links the two both ways. It
 * then rolls a level-seeded random number against the secondary odds to decide whether the
 * secondary stays open. After that, closed state follows the shared forgeClosed value, which only
 * the main forge watches and passes on to the secondary through SetAsClose. Teleporter events hide
 * or reset the NPC animation, getting near the NPC plays its appear animation once, and
 * interacting opens the forge panel unless the forge is closed.
 */
using DefaultNamespace.General;
using MagicGPE.Gameplay;
using System;
using UnityEngine;

public class ForgeInputData : GameplayNPCData
{
    /// <summary>
    /// Percent chance on a 0–100 scale that the secondary forge is open. OnEnableBehavior compares
    /// it against NextDouble() times 100.
    /// </summary>
    public HandleFloat secondaryNPCOdds = new HandleFloat(25, "Secondary Forge NPC Odds", typeof(ForgeInputData));

    /// <summary>
    /// Shared closed flag. When true, DisplayNPCMenu refuses to open, and the main forge shows
    /// itself and its secondary as closed.
    /// </summary>
    public HandleBool forgeClosed = new HandleBool(false,"ForgeClosed",typeof(ForgeInputBehaviour));

}


public class ForgeInputBehaviour : GameplayNPC<ForgeInputData>, IOnEnable, IOnDisable
{
    public ForgeUI.PanelType menuToOpen = ForgeUI.PanelType.Upgrade;

    public bool isMainGPE = false;

    public MagicCustomController secondaryForgeGPE;

    public GPEDoorTeleporter teleporter;

    public ControllerAnimation forgeNPCAnim;
    public string appearAnim = "Appear";
    public string disappearAnim = "Disappear";
    public string validateAnim = "SpecialAnim";

    public GameObject[] ChildObjectOnClosed;
    public GameObject isClosedObject;
    bool alreadyAppear;

    public bool IsClosed { get; set; } = false;
    public ForgeInputBehaviour SecondaryAssociatedNPC { get; set; }
    private bool inPauseMenu = false;

    protected override bool ReactivateInputListenerWhenDone => true;

    protected PauseMenu MenuModule => base.MenuModule as PauseMenu;

    private bool secondaryIsOpen = false;
    /// <summary>
    /// Seeds from the sum of the sublevel seed (0 when no LevelManager singleton exists) and the
    /// level index, so the same level gives the same roll each time. For example, seed 1000 at
    /// level 3 seeds with 1003.
    /// </summary>
    protected System.Random GetCurrentRandom()
    {
        int subLevelSeed = SingletonMagic<LevelManager>.singleton ? SingletonMagic<LevelManager>.singleton.GetCurrentLevelSeed() : 0;

        int levelIndex = DALevelManager.Instance.GetCurrentLevelIndex();

        return new System.Random(subLevelSeed + levelIndex);
    }
    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();

        // Starts as open, so a forge that is not main or has no secondary passes true to the menu
        // and never forces a secondary closed.
        secondaryIsOpen = true;

        if (isMainGPE && secondaryForgeGPE)
        {
            if(secondaryForgeGPE.TryGetSpecificBehavior(out ForgeInputBehaviour forgeBehaviour))
            { 
                SecondaryAssociatedNPC = forgeBehaviour;
                // Back-link so each of the pair can reach the other.
                SecondaryAssociatedNPC.SecondaryAssociatedNPC = this;
                System.Random random = GetCurrentRandom();
                // With odds 25, a roll of 0.2 gives 20 <= 25 and the secondary stays open. A roll
                // of 0.3 gives 30 and closes it.
                secondaryIsOpen = (float)random.NextDouble() * 100f <= Data.secondaryNPCOdds.GetValue(controller);
                SecondaryAssociatedNPC.SetAsClose(!secondaryIsOpen);

            }
        }

        if (teleporter)
        {
            teleporter.onUseTeleporter += OnLeavingForgeRoom;
        }

        if (teleporter)
        {
            teleporter.onStartReceiveTP += OnEnterForgeRoom;
        }

        if (isMainGPE)
        {
            // Only the main forge listens, and the secondary gets its state through the SetAsClose
            // cascade. OnDisableBehavior must unsubscribe under the same condition.
            Data.forgeClosed.OnValueChanged += CheckForClosed;
        }

        // Skipped when already closed, so a secondary that its main's roll closed earlier is not
        // reopened by the shared flag here.
        if(!IsClosed)
        {
            SetAsClose(Data.forgeClosed.GetValue(controller));
        }

        
    }

    public override void OnDisableBehavior()
    {
        base.OnDisableBehavior();

        if (teleporter)
        {
            teleporter.onUseTeleporter -= OnLeavingForgeRoom;
        }

        if (teleporter)
        {
            teleporter.onStartReceiveTP -= OnEnterForgeRoom;
        }

        if (isMainGPE)
        {
            Data.forgeClosed.OnValueChanged -= CheckForClosed;
        }

        // Reset so the next enable evaluates closed state again from scratch.
        IsClosed = false;
    }

    public void CheckForClosed(bool newValue)
    {
        // Ignores newValue and rereads the flag for this controller.
        if(isMainGPE)
            SetAsClose(Data.forgeClosed.GetValue(controller));
    }

    /// <summary>
    /// Shows or hides the child objects and the closed marker in opposite directions, calling
    /// SetActive only when the current state differs. ChildObjectOnClosed must be assigned, because
    /// both branches read its Length.
    /// </summary>
    public void SetAsClose(bool close)
    {
        if(close)
        {
            for (int i = 0; i < ChildObjectOnClosed.Length; i++)
            {
                if (ChildObjectOnClosed[i].activeInHierarchy)
                    ChildObjectOnClosed[i].SetActive(false);
            }
            if(isClosedObject)
            {
                if(!isClosedObject.activeInHierarchy)
                    isClosedObject.SetActive(true);
            }
            IsClosed = true;
        }
        else
        {
            if (isClosedObject)
            {
                if (isClosedObject.activeInHierarchy)
                    isClosedObject.SetActive(false);
            }

            for (int i = 0; i < ChildObjectOnClosed.Length; i++)
            {
                if (!ChildObjectOnClosed[i].activeInHierarchy)
                    ChildObjectOnClosed[i].SetActive(true);
            }
            IsClosed = false;
        }

        // For the main forge, the secondary is closed when the main closes or when the roll left
        // it closed. Reopening the main therefore reopens the secondary only if secondaryIsOpen is
        // true.
        if(isMainGPE && SecondaryAssociatedNPC)
        {
            SecondaryAssociatedNPC.SetAsClose(close || !secondaryIsOpen);
        }
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        // Reads the closed flag for the first spawned player's controller, not for userCtrl.
        var controller = PlayerSpawner.GetFirstPlayer().controller;

        bool forgeClosed = Data.forgeClosed.GetValue(controller);
        if (forgeClosed)
            return;

        base.DisplayNPCMenu(userCtrl);
        // Fetches the menu module when it is missing, before it is used on the next line.
        if (!MenuModule)
        {
            base.RetrieveMenuModule();
        }
        // Passes secondaryIsOpen so the menu knows whether the secondary forge is available.
        // inPauseMenu marks that OnMenuClose should play the validate animation.
        MenuModule.OpenForgeMenu(menuToOpen, OnForgeMenuClose, secondaryIsOpen);
        inPauseMenu = true;
    }

    protected override void OnNearNPC(GameObject obj, Collider2D col)
    {
        base.OnNearNPC(obj, col);
        // Plays once, until OnLeavingForgeRoom clears alreadyAppear.
        if (!alreadyAppear)
        {
            alreadyAppear = true;
            if (forgeNPCAnim)
            {
                forgeNPCAnim.GetCustomAnimatorClassic().gameObject.SetActive(true);
                forgeNPCAnim.PlayAnim(appearAnim);
            }

        }
    }
    /// <summary>
    /// Hides the animator object on arrival, so that only the appear animation in OnNearNPC shows
    /// it again.
    /// </summary>
    void OnEnterForgeRoom()
    {
        if (forgeNPCAnim)
        {
            forgeNPCAnim.GetCustomAnimatorClassic().gameObject.SetActive(false);
        }
    }
    void OnLeavingForgeRoom()
    {
        alreadyAppear = false;
        if (forgeNPCAnim)
        {
            // Fires the disappear trigger by its hashed name, with 0.1 as the reset argument.
            forgeNPCAnim.SetTriggerAndReset(Animator.StringToHash(disappearAnim), 0.1f);
        }
    }
    void OnForgeMenuClose(bool hasTransformSomething)
    {
        // Records whether the menu transformed something.
        HasValidateMenu = hasTransformSomething;
    }

    protected override void OnMenuClose()
    {
        base.OnMenuClose();
        // Plays the validate animation only when this NPC opened the forge menu and the pause menu
        // is no longer paused. Clearing the flag stops later closes from replaying it.
        if (inPauseMenu && !MenuModule.IsPaused)
        {
            if (forgeNPCAnim)
            {
                forgeNPCAnim.PlayAnim(validateAnim);
            }
            inPauseMenu = false;
        }
    }

}
