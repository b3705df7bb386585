/*
 * Shows a UI module for an interactable element, either on an interact press or as soon as the
 * player comes near, as chosen by uiTriggerType. In INTERACTION mode a press shows the UI and
 * turns the listener off, and leaving hides the UI and turns it back on. In TRIGGER mode the
 * listener is turned off when enabled, entering shows the UI, and leaving hides it. The UI is
 * shown instantly but hidden with its normal transition.
 */
using UnityEngine;
using Magic.UI.UICameraBehaviour;
using Magic.UI;
using DialogProgressData = GlobalPlayerData.SaveData.DialogManagerData.DialogProgressData;

public class SimpleGPE : MagicBehavior, IOnEnable, IOnDisable
{
    public enum EUITriggerType
    {
        INTERACTION,
        TRIGGER
    }

    public InputListener inputListener = null;
    public CollidingEnumerator isCloseCollider = null;
    public Magic.UI.UIModule onNearUI;
    public EUITriggerType uiTriggerType = EUITriggerType.INTERACTION;


    public virtual void OnEnableBehavior()
    {
        inputListener.toRunOnPress += OnInputListenerPressed;
        RegisterCollidingEvents(true);

        // In TRIGGER mode proximity alone drives the UI, so the press handler is kept from firing.
        if (uiTriggerType == EUITriggerType.TRIGGER)
        {
            inputListener.enabled = false;
        }
    }

    public virtual void OnDisableBehavior()
    {
        inputListener.toRunOnPress -= OnInputListenerPressed;
        RegisterCollidingEvents(false);
    }

    private void RegisterCollidingEvents(bool register)
    {
        if (isCloseCollider == null)
        {
            return;
        }

        if (register)
        {
            isCloseCollider.StartCollidingEvent += OnNearNPC;
            isCloseCollider.ExitCollidingEvent += OnLeaveNPC;
        }
        else
        {
            isCloseCollider.StartCollidingEvent -= OnNearNPC;
            isCloseCollider.ExitCollidingEvent -= OnLeaveNPC;
        }
    }

    protected void OnInputListenerPressed(UserControllableSimple userCtrl)
    {
        ShowUI(true);
        // Turning the listener off stops repeat presses until the player leaves and OnLeaveNPC
        // turns it back on.
        inputListener.enabled = false;
    }

    protected virtual void OnNearNPC(GameObject obj, Collider2D col)
    {
        if (uiTriggerType == EUITriggerType.TRIGGER)
        {
            ShowUI(true);
        }
    }

    protected virtual void OnLeaveNPC(GameObject obj)
    {
        ShowUI(false);
        // TRIGGER mode keeps the listener off, so only INTERACTION mode turns it back on.
        if (uiTriggerType != EUITriggerType.TRIGGER)
        {
            inputListener.enabled = true;
        }
    }

    private void ShowUI(bool show)
    {
        if (show)
        {
            onNearUI.DisplayUI(true);
        }
        else
        {
            onNearUI.HideUI(false);
        }
    }

    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
        {
            inputListener = controller.transform.root.GetComponentInChildren<InputListener>();
        }
        // The proximity collider is also looked up from the root when unset, unlike in
        // GameplayNPC.
        if (isCloseCollider == null)
        {
            isCloseCollider = controller.transform.root.GetComponentInChildren<CollidingEnumerator>();
        }
    }
}
