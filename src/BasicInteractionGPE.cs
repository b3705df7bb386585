/*
 * Runs a generic interactable. When a player comes near, it fills and shows a prompt with title,
 * description, optional reward value and sprite, and a price taken from the first collectible
 * condition. On press it checks the conditions, runs the interaction actions and counts uses,
 * disabling input once a limited interaction reaches its maximum. Leaving hides the prompt. The
 * currency HUD module is fetched once on awake and is shown for the price's currency type when
 * that type is above 1.
 */
using UnityEngine;
using Magic.Helpers;

public class BasicInteractionGPE : MagicBehavior, IOnAwake, IOnEnable, IOnDisable
{
    [Header("Links")]
    public BasicInteractionGPEData data;
    public PickablePriceUI ui;
    public InputListener inputListener;
    
    [Header("Debug data")]
    private int nbInteractions;
    private DeathApprenticeCurrencyUI currencyUI;

    public void OnAwake()
    {
        nbInteractions = 0;

        if (currencyUI == null)
        {
            currencyUI = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("HUD_Currency") as DeathApprenticeCurrencyUI;
        }
    }


    #region Behaviour
    public void OnEnableBehavior()
    {
        this.inputListener.toRunOnPress += OnInteraction;
        this.inputListener.toRunOnPlayerNear += OnPlayerNearInteraction;
        this.inputListener.toRunOnPlayerLeave += OnPlayerLeaveInteraction;
    }

    public void OnDisableBehavior()
    {
        this.inputListener.toRunOnPress -= OnInteraction;
        this.inputListener.toRunOnPlayerNear -= OnPlayerNearInteraction;
        this.inputListener.toRunOnPlayerLeave -= OnPlayerLeaveInteraction;
    }
    #endregion

    private void OnInteraction(UserControllableSimple usrCtrl)
    {
        // Presses after the limit is reached do nothing.
        if (data.interactionType == BasicInteractionGPEData.EBehavior.LIMITED && nbInteractions >= data.maxInteractions)
            return;

        // Failed conditions play the shake animation and leave the use count unchanged.
        if (data.hasConditions && !AreConditionsValid())
        {
            this.ui.PlayShakeAnim();
            this.inputListener.enabled = true;
            return;
        }

        data.onInteractActions?.Execute(this);

        nbInteractions++;

        // Checked again after counting, so with maxInteractions 1 the first successful press
        // disables the input.
        if (data.interactionType == BasicInteractionGPEData.EBehavior.LIMITED && nbInteractions >= data.maxInteractions)
        {
            this.inputListener.enabled = false;
        }
    }

    private void OnPlayerNearInteraction(UserControllableSimple usrCtrl)
    {
        this.ui.Init(data.uiTitleTerm, data.uiDescTerm, data.giveSomething ? ExtractValueFromAction() : null, data.giveSomething ? data.spriteToGive : null);
        (int, int) price = GetInteractionCost();
        var (interaction, value) = price;
        this.ui.InitPrice(interaction, value);
        this.ui.DisplayUI(true);
        // The first value is the collectible type from GetInteractionCost. With no collectible
        // condition it is 0, so no currency counter is shown.
        if (interaction > 1)
        {
            currencyUI?.ShowCurrencyCount(interaction, true);
        }
    }

    private void OnPlayerLeaveInteraction(UserControllableSimple usrCtrl)
    {
        this.ui.HideUI();
        var (interaction, value) = GetInteractionCost();
        if (interaction > 1)
        {
            currencyUI?.ShowCurrencyCount(interaction, false);
        }
    }

    #region Getters
    private bool AreConditionsValid()
    {
        foreach (var condition in data.interactionConditions)
        {
            if (!condition.IsFullfilled()) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the type and wanted count of the first CollectibleCheck, or (0, 0) when there is
    /// none.
    /// </summary>
    private (int currencyInteraction, int value) GetInteractionCost()
    {
        foreach(var condition in data.interactionConditions)
        {
            if(condition is CollectibleCheck collectibleCheck)
            {
                return (collectibleCheck.collectibleType, (int)collectibleCheck.collectibleCountCheck.wantedCount);
            }
        }
        return (0, 0);
    }

    /// <summary>
    /// The first action that implements IGameActionWithValue supplies the reward text shown in the
    /// prompt. The method returns null if no such action exists.
    /// </summary>
    private string ExtractValueFromAction()
    {
        foreach (var action in data.onInteractActions)
        {
            if (action is IGameActionWithValue actionWithValue) return actionWithValue.GetValueAsString();
        }
        return null;
    }
    #endregion

    #region Dependency Management
    /// <summary>
    /// Searches the whole hierarchy under the root when no listener is assigned.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
        {
            inputListener = transform.root.GetComponentInChildren<InputListener>();
        }
    }
    #endregion
}
