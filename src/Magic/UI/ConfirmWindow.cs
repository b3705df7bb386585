/*
 * A pooled yes or no dialog. InstantiateConfirmWindow takes it from PoolManager and stores the
 * type and both callbacks; the caller then sets the text and displays it. Awake wires the two
 * buttons to Confirm and Cancel and links their navigation. DisplayUI remembers the selected
 * control and moves the selection to the confirm button. Every answer goes through Answer, which
 * clears the callbacks, hides and releases the window, restores the selection and only then calls
 * the chosen callback.
 */
using System;
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Magic.UI
{
    /// <summary>
    /// A window that asks a yes or no question. The answer hides it, gives it back to its pool
    /// and calls the matching callback; the Back action answers no.
    /// </summary>
    public class ConfirmWindow : UIModule
    {
        public enum ConfirmWindowType
        {
            Yes_No,
            YESNO,
            YesNoPopUp
        }

        /// <summary>
        /// Read from player 0 only, and only while the window is displayed.
        /// </summary>
        private const int BackActionId = RewiredActions.UICancel;

        public TextMeshProUGUI titleText;
        public TextMeshProUGUI descriptionText;
        public GameObject confirmButton;
        public GameObject cancelButton;

        private Action onConfirm;
        private Action onCancel;
        /// <summary>
        /// The control to reselect after the answer; it is null when nothing was selected or after
        /// an answer.
        /// </summary>
        private GameObject selectedBefore;

        public ConfirmWindowType WindowType { get; private set; }

        /// <summary>Instantiates the window's asset under the parent (the UI modules' root when null).</summary>
        public static ConfirmWindow InstantiateConfirmWindow(MagicAsset prefab, Transform parent, ConfirmWindowType type, Action onConfirm, Action onCancel)
        {
            // With no parent given, the window goes under the UI module manager's object when that
            // manager exists.
            if (parent == null && UIModuleManager.singleton != null)
                parent = UIModuleManager.singleton.transform;
            GameObject instance = PoolManager.Instantiate(prefab, parent).Item1;
            // The search includes inactive children, so the window is found even while the pooled
            // instance is inactive.
            ConfirmWindow window = instance ? instance.GetComponentInChildren<ConfirmWindow>(true) : null;
            // Callers must handle null: it is returned when the asset has no ConfirmWindow.
            if (window == null)
                return null;
            window.WindowType = type;
            // Overwrites whatever a reused pooled instance held, so an earlier caller's callbacks
            // are never run.
            window.onConfirm = onConfirm;
            window.onCancel = onCancel;
            return window;
        }

        public override void Awake()
        {
            base.Awake();
            // Awake runs once per instance, so reusing it from the pool does not add the listeners
            // again; the is pattern also skips a missing Button.
            if (confirmButton && confirmButton.GetComponent<Button>() is Button yes)
                yes.onClick.AddListener(Confirm);
            if (cancelButton && cancelButton.GetComponent<Button>() is Button no)
                no.onClick.AddListener(Cancel);
            // Yes and No hand the selection to each other, whichever way the window lays them out.
            if (confirmButton && cancelButton && confirmButton.GetComponent<Selectable>() is Selectable confirm && cancelButton.GetComponent<Selectable>() is Selectable cancel)
            {
                // Explicit navigation replaces Unity's automatic search, so directional input only
                // moves between these two buttons.
                confirm.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = cancel, selectOnDown = cancel };
                cancel.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = confirm, selectOnUp = confirm };
            }
        }

        /// <summary>Takes the selection on the confirm button; the answer gives it back to the control selected before.</summary>
        public override void DisplayUI(bool instant = true)
        {
            base.DisplayUI(instant);
            UnityEngine.EventSystems.EventSystem events = UnityEngine.EventSystems.EventSystem.current;
            if (events == null || confirmButton == null)
                return;
            // The window's own buttons are never recorded, so displaying it twice still restores
            // the control that was selected before the first display.
            if (events.currentSelectedGameObject != confirmButton && events.currentSelectedGameObject != cancelButton)
                selectedBefore = events.currentSelectedGameObject;
            events.SetSelectedGameObject(confirmButton);
        }

        public void SetText(string titleTerm, string descriptionTerm)
        {
            if (titleText)
                titleText.text = LocalizationManager.GetTranslation(titleTerm);
            if (descriptionText)
                descriptionText.text = LocalizationManager.GetTranslation(descriptionTerm);
        }

        public void Confirm()
        {
            Answer(onConfirm);
        }

        public void Cancel()
        {
            Answer(onCancel);
        }

        private void Update()
        {
            // GetButtonDown is true only on the frame the button is pressed, so holding Back
            // answers once.
            if (IsDisplay && ReInput.players.GetPlayer(0).GetButtonDown(BackActionId))
                Cancel();
        }

        private void Answer(Action answer)
        {
            // Ignores any answer given while the window is not displayed.
            if (!IsDisplay)
                return;
            // The chosen callback lives on in the local answer; clearing the fields first leaves
            // the pooled instance without old callbacks if the answer reuses it.
            onConfirm = null;
            onCancel = null;
            HideUI();
            PoolManager.Release(gameObject);
            if (UnityEngine.EventSystems.EventSystem.current && selectedBefore)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(selectedBefore);
            selectedBefore = null;
            // Called last, so the callback finds the window already hidden and the selection
            // restored, and may open another window.
            answer?.Invoke();
        }
    }
}
