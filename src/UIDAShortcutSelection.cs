/*
 * Lets the player browse registered GPE_Shortcut entries left and right, showing each one's
 * teleporter name, and confirm one. Shortcuts register through AddShortCutToList and
 * RemoveShortCutToList. SetupOnDisplay starts polling, Update handles navigation, validate and
 * cancel, and FixedUpdate re-enables stepping after navigationCD.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Magic.UI;
using Rewired;
using Magic;

public class UIDAShortcutSelection : UIModule, IOnEnable
{
    public TextMeshProUGUI tpName;

    public float navigationCD = 0.2f;

    private List<GPE_Shortcut> shortcutList = new List<GPE_Shortcut>();
    private int currentIndex;

    private bool isActive;
    private float countdown;
    private bool canSwitch = true;

    GPE_Shortcut lastCaller;

    public void OnEnableBehavior()
    {
        // Each enable resets the selection to the first entry and hides the module.
        currentIndex = 0;
        HideUI();
    }

    public void AddShortCutToList(GPE_Shortcut shortcut)
    {
        shortcutList.Add(shortcut);
    }
    public void RemoveShortCutToList(GPE_Shortcut shortcut)
    {
        // Removing a shortcut that is not in the list does nothing.
        if (shortcutList.Contains(shortcut))
        {
            shortcutList.Remove(shortcut);
        }
    }
    public void DisplayShortcut(int index)
    {
        tpName.SetText(shortcutList[index].teleporterName, true);
    }
    public void SetupOnDisplay(GPE_Shortcut caller)
    {
        lastCaller = caller;
        // The index is kept from the previous opening unless OnEnableBehavior reset it.
        DisplayShortcut(currentIndex);
        isActive = true;
        countdown = 0;
    }
    private void Update()
    {
        if (isActive)
        {
            if (ReInput.players.Players[0].GetAxis(RewiredActions.UIHorizontal) != 0)
            {
                // The stick must pass 0.25 either way. Each step clears canSwitch, so a held stick
                // moves one entry per cooldown, never past either end.
                if (ReInput.players.Players[0].GetAxis(RewiredActions.UIHorizontal) >= 0.25f && currentIndex < shortcutList.Count - 1 && canSwitch)
                {
                    currentIndex++;
                    canSwitch = false;
                }
                if (ReInput.players.Players[0].GetAxis(RewiredActions.UIHorizontal) <= -0.25f && currentIndex > 0 && canSwitch)
                {
                    currentIndex--;
                    canSwitch = false;
                }
                DisplayShortcut(currentIndex);
            }
            if (ReInput.players.Players[0].GetButtonDown(RewiredActions.UIValidate))
            {
                // Validate calls SelectionDone on the selected list entry, not on the caller, then
                // stops polling.
                shortcutList[currentIndex].SelectionDone();
                HideUI(true);
                isActive = false;
            }
            if (ReInput.players.Players[0].GetButtonDown(RewiredActions.UICancel))
            {
                HideUI(true);
                isActive = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if(isActive && !canSwitch)
        {
            // The cooldown advances in fixed time steps and releases only once it is strictly
            // above navigationCD.
            countdown += Time.fixedDeltaTime;
            if(countdown > navigationCD)
            {
                canSwitch = true;
                countdown = 0;
            }
        }
    }
}
