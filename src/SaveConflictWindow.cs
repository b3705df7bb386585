/*
 * Lets the player choose between a local and a cloud save. InstantiateSaveConflictWindow creates
 * the window from a prefab, fills in both save timestamps, shows it and focuses the local toggle.
 * OnPressOk passes LOCAL to the callback if the local toggle is on and REMOTE otherwise, then
 * hides and destroys the window.
 */
using System;
using Magic.Helpers;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SaveConflictWindow : UIModule
{
    public Toggle localToggle;
    public Toggle cloudToggle;
    public TextMeshProUGUI localDateTime;
    public TextMeshProUGUI cloudDateTime;

    public System.Action<SaveType> ConfirmAction { get; set; }

    public static void InstantiateSaveConflictWindow(GameObject prefab, Transform parent, DateTime localSaveDate, DateTime cloudSaveDate, System.Action<SaveType> callback)
    {
        var window = Instantiate(prefab, parent).GetComponent<SaveConflictWindow>();

        window.ConfirmAction = callback;

        // Short date and time strings follow the current culture's formats.
        window.localDateTime.SetText(localSaveDate.ToShortDateString() + " " + localSaveDate.ToShortTimeString());
        window.cloudDateTime.SetText(cloudSaveDate.ToShortDateString() + " " + cloudSaveDate.ToShortTimeString());
        window.DisplayUI();

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(window.localToggle.gameObject);
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
    }

    private void DestroyWindow()
    {
        HideUI(false);
        ConfirmAction = null;

        MagicGameObject.Destroy(gameObject, false);
    }

    public void OnPressOk()
    {
        if (localToggle.isOn) ConfirmAction(SaveType.LOCAL);
        else ConfirmAction(SaveType.REMOTE);

        DestroyWindow();
    }

}
