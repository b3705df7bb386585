/*
 * Runs the scythe choice. DisplayUI reads how many weapons may be offered, draws that many from a
 * random list seeded by the current sub-level, selects the first entry, pauses the game and
 * enables input after a short delay. Update then turns input into one action per frame: validate,
 * cancel, switch details or a horizontal move between entries. ChooseScythe hides the other
 * entries, equips the chosen weapon on the player and records the old and new weapons. It also
 * reports a change and hands the chosen and rejected flags to the forge settings. HideUI resumes
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DefaultNamespace.Ameliorations;
using I2.Loc;
using Magic;
using Magic.UI;
using Magic.Gameplay.GameRunEvents;
using DefaultNamespace.General;
using System;
using DefaultNamespace;
using Magic.Helpers;
using MagicLib.SeedGenerator;
using Rewired;

/// <summary>
///     Manage the UI for choosing a scythe at the beginning of a run
/// </summary>
public class ScytheSelectionModuleUI : UIModule
{
    public ScytheSelWeaponDetailUI[] weaponsUI;
    public ScytheSelectionData data;

    public Animator panelAnimator;

    public GameObject inputWithCancel;
    public GameObject inputWithoutCancel;

    public GameAction[] onDisplayAction; 
    public GameAction[] onSwitchSelAction; 
    public GameAction[] onDetailsAction; 
    public GameAction[] onChooseAction;

    /// <summary>
    /// Number of active entries; valid indices run from 0 to scytheCount - 1, which can be fewer
    /// than weaponsUI holds.
    /// </summary>
    private int scytheCount;
    private int currentSelectedIndex;

    /// <summary>
    /// Repeat delay for a held stick; it counts down in unscaled time.
    /// </summary>
    private float moveTimer;
    public float entryTimeBetweenMove = 0.1f;
    public float verticalMoveSensibility = 0.5f;

    public float timeBeforeInput = 0.5f;
    public bool EnableCancel { get; set; }
    public Flag OldWeapon { get; private set; }
    public Flag NewWeapon { get; private set; }

    /// <summary>
    /// While true, Update does nothing and ChooseScythe returns at once.
    /// </summary>
    private bool disableInpout;
    public bool HasChangeScythe { get; set; }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        scytheCount = data.choosableScytheCount.GetValue(PlayerSpawner.GetFirstPlayer().controller);
        
        // Display choosable weapon randomly
        System.Random seedRand = new System.Random(DALevelManager.Instance.GetCurrentSubLevelSeed());
        // The same seed gives the same draws for the same list state, so reopening in one
        // sub-level offers the same weapons.
        for (int i = 0; i < weaponsUI.Length; i++)
        {
            if (i < scytheCount)
            {
                List<ObjectAndWeight> outPut = null; 
                data.weaponRandomList.RefreshRandomListWeight();
                data.weaponRandomList.GetAssetToSpawn(seedRand, out outPut, true);

                if (outPut != null && outPut.Count != 0)
                {
                    Flag flag = null;
                    // Two kinds of entry are accepted; for any other kind the flag stays null.
                    FlagAndWeight flagAndWeight = outPut[0] as FlagAndWeight;
                    if (flagAndWeight != null)
                    {
                        flag = flagAndWeight.flag;
                    }
                    else
                    {
                        WeaponUpgradesList.WeaponTransformationAndWeight list = outPut[0] as WeaponUpgradesList.WeaponTransformationAndWeight;
                        if (list != null)
                        {
                            flag = list.weaponInfo.weaponFlag;
                        }
                    }
                    
                    weaponsUI[i].SetActive(true);
                    weaponsUI[i].DisplayWeapon(player.fight as PlayerMeleeFightComponent, flag, ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(flag), 0, true, false, false);
                }
            }
            else
            {
                weaponsUI[i].SetActive(false);
            }
        }
        // Once every entry has been drawn, the list's temporary disables are reset and the list is
        // refreshed, ready for the next display.
        data.weaponRandomList.RenitTemporaryDisable();
        data.weaponRandomList.RefreshRandomList();
        
        // currentSelectedIndex may still hold the last display's value; this deselects that entry
        // and fires onSwitchSelAction only if it was not already 0.
        ChangeSelectedScythe(0);

        //Time scale 0
        PauseManager.PauseGame();

        DAPauseManager.singleton.EnableMenuInputRule(true);
        disableInpout = true;
        MagicUtility.RunAfter(() => disableInpout = false, timeBeforeInput);


        // -- Input helper
        inputWithCancel.SetActive(EnableCancel);
        inputWithoutCancel.SetActive(!EnableCancel);
        onDisplayAction?.Execute(this);
    }

    public override void HideUI(bool instant = true)
    {
        // Undoes the pause and the menu input rule set by DisplayUI.
        base.HideUI(instant);
        //Reset time scale
        PauseManager.ResumeGame();
        
        DAPauseManager.singleton.EnableMenuInputRule(false);
    }

    public void Update()
    {
        // After a choose or a cancel, this stays true until the next DisplayUI re-enables input
        // after its delay.
        if (disableInpout)
        {
            return;
        }

        // The order sets the priority: validate, then cancel (only when allowed), then switch,
        // then move.
        if (IsValidateInputPressed())
        {
            ChooseScythe();
        }
        else if (EnableCancel && IsCancelInputPressed())
        {
            HasChangeScythe = false;
            HideUI(false);
            disableInpout = true;
        }
        else if (IsSwitchInputPressed())
        {
            SwitchWeaponDetail();
        }
        else
        {
            // Starting from 0, the first frame only counts down below zero, and the next frame
            // reads the axis. After a move the timer is set to entryTimeBetweenMove, so a held
            // stick steps once per 0.1 s by default.
            if (moveTimer < 0.0f)
            {
                float value = Rewired.ReInput.players.Players[0].GetAxis((int)UserAction.UI_Move_X);
                if (Mathf.Abs(value) > verticalMoveSensibility)
                {
                    SelectNextPreviousEntry(value > 0.0f);
                    moveTimer = entryTimeBetweenMove;
                }
            }
            else
            {
                moveTimer -= Time.unscaledDeltaTime;
            }
        }
    }

    private void SelectNextPreviousEntry(bool next)
    {
        int newIndex = currentSelectedIndex;
        if (next)
        {
            // No wrap-around: with scytheCount 2 and index 1, moving next stays at 1, and moving
            // previous from 0 stays at 0.
            newIndex = Mathf.Min(scytheCount - 1, newIndex + 1);
        }
        else
        {
            newIndex = Mathf.Max(0, newIndex - 1);
        }

        ChangeSelectedScythe(newIndex);
    }

    public void ChangeSelectedScythe(int index)
    {
        // Compared before the index is overwritten, so reselecting the same entry still re-plays
        // Select but fires no switch actions.
        bool isDifferent = currentSelectedIndex != index;
        
        weaponsUI[currentSelectedIndex].Select(false);
        currentSelectedIndex = index;
        weaponsUI[currentSelectedIndex].Select(true);

        if (isDifferent)
        {
            onSwitchSelAction?.Execute(this);
        }
    }

    private void SwitchWeaponDetail()
    {
        // Only active entries switch their detail view.
        for (int i = 0; i < scytheCount; i++)
        {
            weaponsUI[i].SwitchDetail();
        }
        onDetailsAction?.Execute(this);
    }

    /// <summary>
    /// The index is set before the guard in ChooseScythe, so while input is disabled the index
    /// changes without the select visuals following.
    /// </summary>
    public void ChooseScythe(int index)
    {
        currentSelectedIndex = index;
        ChooseScythe();
    }
    
    public void ChooseScythe()
    {
        if (disableInpout)
        {
            return;
        }

        HasChangeScythe = true;

        disableInpout = true;
        panelAnimator.Play("Choose");

        // The flags of every unchosen active entry are gathered for the forge call at the end.
        List<Flag> flagToRemove = new List<Flag>();
        for (int i = 0; i < scytheCount; i++)
        {
            if (currentSelectedIndex != i)
            {
                weaponsUI[i].SetActive(false);
                flagToRemove.Add(weaponsUI[i].AssociatedFlag);
            }
        }

        weaponsUI[currentSelectedIndex].Choose();
        if (PlayerSpawner.GetFirstPlayer())
        {
            PlayerDeathApprenticeControllableController player = PlayerSpawner.GetFirstPlayer() as PlayerDeathApprenticeControllableController;
            if (player != null)
            {
                // Read before ChangeWeapon, so OldWeapon is the weapon held when the choice was
                // made.
                OldWeapon = player.playerFight.CurrentNormalWeaponFlag;
                player.playerFight.ChangeWeapon(weaponsUI[currentSelectedIndex].AssociatedFlag);
                player.controller.AddFlag(weaponsUI[currentSelectedIndex].AssociatedFlag);
                
                NewWeapon = weaponsUI[currentSelectedIndex].AssociatedFlag;
                // The event is sent only on an actual change. Its index is the first entry in the
                // generic event list that contains "ChangeScythe", and it is -1 if there is none.
                if (NewWeapon != OldWeapon)
                {
                    DA_GameRunManager.singleton?.SendGameRunEvent<GenericGameRunEvent>(new GenericGameRunEvent(
                    "ChangeScythe: " + OldWeapon.localizeName + " => " + NewWeapon.localizeName,
                    SingletonSerializedScriptableObject<GenericGameRunEventList>.Instance.all.FindIndex(x => x.Contains("ChangeScythe"))));
                }
            }
        }

        GameActionExtensions.Execute(onChooseAction, this); 
        // Runs even when no player controller is found, using the chosen flag and the rejected
        // ones.
        ForgeSettings.Instance.BuildScytheTransformTree(weaponsUI[currentSelectedIndex].AssociatedFlag,
            flagToRemove);
    }

    private void OnChooseAnimEnd()
    {
        // Hides without the instant option, which through HideUI also resumes the game.
        HideUI(false);
    }

    bool IsValidateInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)UserAction.Select);
    }

    bool IsCancelInputPressed()
    {
        return ReInput.players.GetPlayer(0).GetButtonDown((int)UserAction.Cancel);
    }

    bool IsSwitchInputPressed()
    {
        // Switching details shares the button bound to RecordTraining.
        return ReInput.players.GetPlayer(0).GetButtonDown((int)UserAction.RecordTraining);
    }
}
