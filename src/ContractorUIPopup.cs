/*
 * A yes/no confirmation popup. Display stores the two callbacks and activates it, and each button
 * hides the popup before running its callback. While the popup is active, the first Rewired
 * player's cancel button counts as no.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Magic.Helpers;
using UnityEngine.EventSystems;

public class ContractorUIPopup : MonoBehaviour
{
    #region Variables

    public Button yesButton;
    public Button noButton;

    Action onValidatePopup;
    Action onCancelPopup;
    #endregion Variables

    #region Unity API
    /// <summary>
    /// Either callback may be null, and each call replaces the callbacks stored before.
    /// </summary>
    public void Display(Action validate = null, Action cancel = null)
    {
        onValidatePopup = validate;
        onCancelPopup = cancel;
        Show();
    }

    void Update()
    {
        // Update runs only while the popup is active, so cancel is read only while it is shown.
        if (ReInput.players.Players[0].GetButtonDown(RewiredActions.UICancel))
        {
            OnNoButton();
        }
    }
    #endregion Unity API

    #region Validate Button
    public void OnYesButton()
    {
        // Hiding first means IsPopupDisplayed in ContractorUI is already false when the callback
        // runs.
        Hide();
        onValidatePopup?.Invoke();
    }

    public void OnNoButton()
    {
        Hide();
        onCancelPopup?.Invoke();
    }

    void Show()
    {
        gameObject.SetActive(true);
        // Waits one fixed unscaled step, then clears the selection and selects the yes button so a
        // controller starts on it.
        MagicUtility.RunAfter(() =>
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(yesButton.gameObject);
        }, Time.fixedUnscaledDeltaTime);
    }
    void Hide()
    {
        gameObject.SetActive(false);
    }
    #endregion Validate Button
}
