/*
 * Connects a shop slot to an InputListener: enabling subscribes its press, near and leave
 * handlers, and disabling removes them. Near shows the item panel and Leave hides it. A press goes
 * through Activate and CanBuy to BuyItem, which asks the BuyableItem to sell to the user. On
 * success BuyItem marks the slot bought and raises OnItemBuyed. Once bought, the slot never shows
 * its panel or sells again.
 */
using System;
using UnityEngine;

/// <summary>
/// A shop slot: shows its item's panel while a player is near, sells the item when the player
/// presses, then hides the item.
/// </summary>
public class InGameShopItemTrigger : MagicBehavior, IOnEnable, IOnDisable
{
    public InGameShopItemUI uiInfo;

    public GameObject itemVisual;

    public Animator animator;

    public InGameShopItemTriggerData data;

    public InputListener inputListerner;

    public bool checkPrice = true;

    public bool objectCanBeTaken = true;

    public bool shouldDisplayUI = true;

    public Action OnItemBuyed;

    protected bool isBuyed;

    private BuyableItem associatedBuyableItem;

    public BuyableItem AssociatedBuyableItem
    {
        get => associatedBuyableItem;
        // Setting a new item refreshes the panel at once through ItemChange.
        set
        {
            associatedBuyableItem = value;
            ItemChange();
        }
    }

    public bool IsBuyed => isBuyed;

    public UserControllableSimple LastUser { get; set; }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // Falls back to the first InputListener under the controller when none was assigned.
        if (inputListerner == null && controller)
            inputListerner = controller.GetComponentInChildren<InputListener>();
    }

    public virtual void OnEnableBehavior()
    {
        if (inputListerner)
        {
            inputListerner.toRunOnPress += Activate;
            inputListerner.toRunOnPlayerNear += Near;
            inputListerner.toRunOnPlayerLeave += Leave;
        }
    }

    public virtual void OnDisableBehavior()
    {
        if (inputListerner)
        {
            // Removes exactly the handlers added on enable, so a disabled slot stops reacting.
            inputListerner.toRunOnPress -= Activate;
            inputListerner.toRunOnPlayerNear -= Near;
            inputListerner.toRunOnPlayerLeave -= Leave;
        }
    }

    /// <summary>
    /// The panel shows the new item at once when it is already displayed.
    /// </summary>
    public virtual void ItemChange()
    {
        if (uiInfo)
            uiInfo.InitUI(this, associatedBuyableItem);
    }

    public bool CanBuy()
    {
        // A slot sells only when it is not yet bought, is takeable and holds an item.
        return !isBuyed && objectCanBeTaken && associatedBuyableItem != null;
    }

    protected virtual void Near(UserControllableSimple user)
    {
        // The user is recorded even when no panel is shown.
        LastUser = user;
        if (!shouldDisplayUI || isBuyed || uiInfo == null)
            return;
        uiInfo.InitUI(this, associatedBuyableItem);
        uiInfo.DisplayUI();
    }

    protected virtual void Leave(UserControllableSimple user)
    {
        if (uiInfo)
            uiInfo.HideUI();
    }

    /// <summary>
    /// Sells the item as if the user pressed, whatever objectCanBeTaken says.
    /// </summary>
    public void ForceActivate(UserControllableSimple user)
    {
        // The flag is restored afterwards; a bought slot, or one without an item, still does not
        // sell.
        bool canBeTaken = objectCanBeTaken;
        objectCanBeTaken = true;
        Activate(user);
        objectCanBeTaken = canBeTaken;
    }

    protected virtual void Activate(UserControllableSimple user)
    {
        LastUser = user;
        if (CanBuy())
            BuyItem(user);
    }

    protected virtual void BuyItem(UserControllableSimple user)
    {
        // checkPrice is passed through unchanged, and the slot is marked bought only when the
        // item's BuyItem returns true.
        if (associatedBuyableItem.BuyItem(user, checkPrice))
        {
            SetItemHasBuyed();
            // Raised after the state change, so listeners already see IsBuyed true and the visual
            // hidden.
            OnItemBuyed?.Invoke();
        }
    }

    public virtual void SetItemHasBuyed()
    {
        // Can also be called directly, marking the slot bought without a sale.
        isBuyed = true;
        EnableItemVisual(false);
        if (uiInfo)
            uiInfo.HideUI();
    }

    protected virtual void EnableItemVisual(bool enable)
    {
        if (itemVisual)
            itemVisual.SetActive(enable);
    }
}
