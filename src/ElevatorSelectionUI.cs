/*
 * Base class for the elevator choice menus. It holds a fixed pool of cards, tracks which one is
 * highlighted, and manages input and the surrounding HUD while open. DisplayUI hides the player's
 * HUD except the currency display, turns on menu input rules, focuses the first card and forces
 * the run timer to show; HideUI undoes these. Subclasses fill the cards in Init and extend
 * ValidateLevel. The base ValidateLevel hides the cards that were not chosen and locks input
 * before the subclass acts on the choice. The cancel button closes the menu through onMenuClose.
 */
using Magic.UI;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using TMPro;

public class ElevatorSelectionUI : UIModule
{
    public ElevatorSelectionCardUI[] availableCards;

    /// <summary>
    /// The cards filled for the current choice; subclasses clear and rebuild this list in Init.
    /// </summary>
    protected List<ElevatorSelectionCardUI> activeCards = new List<ElevatorSelectionCardUI>();

    protected ElevatorSelectionCardUI selectedCard;

    public Action onMenuClose;

    public TextMeshProUGUI runTimer;

    public GameAction[] onOpenMenuActions;
    public GameAction[] onCloseMenuActions;
    public GameAction[] onSwitchButtonActions;
    public GameAction[] onValidateButtonActions;

    /// <summary>
    /// Set on cancel or validation and cleared only by DisplayUI; while it is set, every card
    /// ignores input.
    /// </summary>
    public bool InputDisable { get; private set; }

    public override void Awake()
    {
        base.Awake();

        // Cards call back into MainUI, so it must be assigned before any card event fires.
        for (int i = 0; i < availableCards.Length; i++)
            availableCards[i].MainUI = this;
    }

    public override void Start()
    {
        // If fadeAnimator is unassigned, this falls back to an Animator on the same object and
        // logs either way.
        if (!fadeAnimator)
        {
            fadeAnimator = GetComponent<Animator>();
            if (fadeAnimator)
                Debug.LogWarning("FadeAnimator property was not set and has been recovered. (Scene=" + gameObject.scene.name + " GameObject=" + gameObject.name);
            else
                Debug.LogError("FadeAnimator property was not set and couldn't be recover. (Scene=" + gameObject.scene.name + " GameObject=" + gameObject.name);
        }
    }

    void Update()
    {
        // InputDisable is set first so that a repeated cancel press cannot run the close sequence
        // a second time.
        if (!InputDisable && ReInput.players.GetPlayer(0).GetButtonDown((int)GameActionEnum.CancelMenu))
        {
            InputDisable = true;
            onMenuClose();
            onCloseMenuActions?.Execute(this);
            HideUI(false);
        }
    }

    public override void DisplayUI(bool instant = true)
    {
        PlayerUIBehavior playerUI = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out playerUI))
        {
            playerUI.ShowHideAllUI(false);

            if (playerUI.CurrencyUI) playerUI.CurrencyUI.DisplayUI();
        }

        base.DisplayUI(instant);
        InputDisable = false;
        DAPauseManager.singleton.EnableMenuInputRule();
        // Clearing the selection first makes selecting the first card count as a change, even if
        // that card was already selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(availableCards[0].gameObject);
        if(runTimer) runTimer.SetText(DA_GameRunManager.singleton.GetCurrentFormatedRunTimer());
        onOpenMenuActions?.Execute(this);

        DA_GameRunManager.singleton.ForceDisplayRunTimer = true;
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        PlayerUIBehavior playerUI = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out playerUI))
            playerUI.ShowHideAllUI(true);

        DAPauseManager.singleton.EnableMenuInputRule(false);

        DA_GameRunManager.singleton.ForceDisplayRunTimer = false;
    }

    public virtual void Init()
    {

    }

    internal void SelectionChange(ElevatorSelectionCardUI elevatorSelectionCardUI)
    {
        // Reselecting the same card, or making the first selection, does not run the switch
        // actions.
        if (elevatorSelectionCardUI != selectedCard && selectedCard != null)
        {
            selectedCard.UnSelect();
            onSwitchButtonActions?.Execute(this);
        }

        selectedCard = elevatorSelectionCardUI;
    }

    public virtual void ValidateLevel(ElevatorSelectionCardUI elevatorSelectionCardUI)
    {
        // This compares against selectedCard, not the argument, so the highlighted card is the one
        // that stays visible.
        for (int i = 0; i < availableCards.Length; i++)
            if (availableCards[i] != selectedCard)
                availableCards[i].Hide();

        InputDisable = true;
        DAPauseManager.singleton.EnableMenuInputRule(false);
        onValidateButtonActions?.Execute(this);

        DA_GameRunManager.singleton.ForceDisplayRunTimer = false;
    }
}
