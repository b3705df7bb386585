using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// An interaction point: the players whose bounds are inside its zone are near it, and a near
/// player pressing its input (an input type, DA_InputType) runs toRunOnPress. While a player is
/// near, the input icon shows (when showIcon) with the interaction verb, and holds the input prompt
/// (the UI list's InputListenerUI) taken from the pool until it hides.
/// </summary>
public class InputListener : MagicBehavior, IOnUpdate, IOnDisable
{
    public int inputType = DA_InputType.Interact;
    /// <summary>After one press the listener disables itself.</summary>
    public bool onlyWorkOnce;
    public bool showIcon = true;
    /// <summary>Seconds without presses after TriggerCooldown.</summary>
    public float cooldown = 0.5f;
    /// <summary>The zone players must stand in; without one, a circle of radius around the listener.</summary>
    public Collider2D zone;
    public float radius = 1.5f;
    public GameObject inputIcon;
    public TMP_Text interactionVerbText;
    public GameObject dialogAlert;
    public Color mainDialogAlertColor = Color.yellow;
    public Color dialogAlertColor = Color.white;

    public Action<UserControllableSimple> toRunOnPress;
    public Action<UserControllableSimple> toRunOnPlayerNear;
    public Action<UserControllableSimple> toRunOnPlayerLeave;

    private readonly List<UserControllableSimple> playersInZone = new List<UserControllableSimple>();
    private float cooldownLeft;
    private bool colliderEnabled = true;
    private PooledObject prompt;

    public int GetPlayerInZoneCount()
    {
        return playersInZone.Count;
    }

    private bool IsInZone(UserControllableSimple player)
    {
        if (!colliderEnabled || player == null || !player.isActiveAndEnabled)
        {
            return false;
        }
        Bounds playerBounds = player.movementHandler != null ? player.movementHandler.GetBounds() : new Bounds(player.transform.position, Vector3.zero);
        if (zone != null)
        {
            return zone.enabled && zone.bounds.Intersects(playerBounds);
        }
        return Vector2.Distance(playerBounds.center, transform.position) <= radius;
    }

    public void OnUpdate()
    {
        if (cooldownLeft > 0f)
        {
            cooldownLeft -= Time.deltaTime;
            if (cooldownLeft <= 0f)
            {
                colliderEnabled = true;
            }
        }
        foreach (UserControllableSimple player in playersInZone.ToArray())
        {
            if (!IsInZone(player))
            {
                playersInZone.Remove(player);
                toRunOnPlayerLeave?.Invoke(player);
            }
        }
        foreach (UserControllableSimple player in PlayerSpawner.SpawnedPlayers.ToArray())
        {
            if (!playersInZone.Contains(player) && IsInZone(player))
            {
                playersInZone.Add(player);
                toRunOnPlayerNear?.Invoke(player);
            }
        }
        RefreshIcon();
        if (cooldownLeft > 0f)
        {
            return;
        }
        foreach (UserControllableSimple player in playersInZone.ToArray())
        {
            if (player.inputHandler != null && player.inputHandler.GetInputValue(inputType))
            {
                toRunOnPress?.Invoke(player);
                if (onlyWorkOnce)
                {
                    enabled = false;
                }
                break;
            }
        }
    }

    public void OnDisableBehavior()
    {
        LeaveAll();
        RefreshIcon();
    }

    private void LeaveAll()
    {
        foreach (UserControllableSimple player in playersInZone.ToArray())
        {
            playersInZone.Remove(player);
            toRunOnPlayerLeave?.Invoke(player);
        }
    }

    private void RefreshIcon()
    {
        if (inputIcon != null)
        {
            inputIcon.SetActive(showIcon && isActiveAndEnabled && playersInZone.Count > 0);
            RefreshPrompt(inputIcon.activeSelf);
        }
    }

    private void RefreshPrompt(bool show)
    {
        if (show && prompt == null)
        {
            MagicAsset asset = SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.InputListenerUI;
            SingletonNoEdit<ResourceLoader>.singleton.LoadSingle(asset, true);
            prompt = PoolManager.Instantiate(asset, inputIcon.transform).Item2;
            if (prompt != null)
            {
                prompt.GetComponent<UIModule>().DisplayUI();
            }
        }
        else if (!show && prompt != null)
        {
            PoolManager.Release(prompt);
            prompt = null;
        }
    }

    public void TriggerCooldown()
    {
        cooldownLeft = cooldown;
    }

    /// <summary>Turns the zone off until a cooldown runs out: the players in it leave.</summary>
    public void DisableCol()
    {
        colliderEnabled = false;
        LeaveAll();
    }

    /// <summary>Turns the zone back on, so the players in it come near again.</summary>
    public void ResetCol()
    {
        colliderEnabled = true;
        LeaveAll();
    }

    public void EnableAndSetInteractionVerb(bool enable, string verb = null)
    {
        if (interactionVerbText != null)
        {
            interactionVerbText.gameObject.SetActive(enable);
            if (enable)
            {
                interactionVerbText.text = verb ?? "";
            }
        }
    }

    /// <summary>Shows the dialog alert, in its main dialog colour, or in overrideColor when overriding.</summary>
    public void SetTurnOnDialogAlert(bool isMainDialog, bool overrideAlertColor, Color overrideColor)
    {
        if (dialogAlert == null)
        {
            return;
        }
        dialogAlert.SetActive(true);
        Color color = overrideAlertColor ? overrideColor : isMainDialog ? mainDialogAlertColor : dialogAlertColor;
        foreach (SpriteRenderer sprite in dialogAlert.GetComponentsInChildren<SpriteRenderer>(true))
        {
            sprite.color = color;
        }
        foreach (UnityEngine.UI.Graphic graphic in dialogAlert.GetComponentsInChildren<UnityEngine.UI.Graphic>(true))
        {
            graphic.color = color;
        }
    }
}
