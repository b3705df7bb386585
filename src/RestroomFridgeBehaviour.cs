/*
 * Runs a fridge shop with a single coffee item; the item's taken state, the refill level and the
 * refill price are kept in DeathApPlayerData. A press on itemTriggerOpenFridge opens the fridge. A
 * second press either takes the item or, if it was already taken, pays for a refill that
 * regenerates it and reopens the fridge after timeToReenableItemUI. isFridgeOpen gates buying and
 * closing, and isRefillInProgress blocks presses during a refill. BuyCoffee listens to
 * itemTrigger.OnItemBuyed only while an item is available, and walking away closes an open fridge.
 */
using Magic.UI;
using TMPro;
using UnityEngine;

public class RestroomFridgeBehaviour : DAInGameShop
{
    [Magic.Helpers.I2Term]
    public string noMoreItemText = "";

    [Magic.Helpers.I2Term]
    public string itemAvailableText = "";

    public I2.Loc.Localize localizeText;

    public InGameShopItemTrigger itemTrigger;

    public UIModule NPCTextBox;
    public InGameShopItemUI itemTextBox;

    public InputListener itemTriggerOpenFridge;

    private bool isFridgeOpen;
    private bool isRefillInProgress;

    public int initialRefillCost = 10;
    public int increaseRefillCost = 15;
    public float timeToReenableItemUI = 2.1f;

    /// <summary>
    /// Animator state hashes computed once per instance.
    /// </summary>
    private int OpenFridgeAnimName = Animator.StringToHash("Appear");
    private int CloseFridgeAnimName = Animator.StringToHash("Disappear");
    private int RefillFridgeAnimName = Animator.StringToHash("Refill");

    public CheapControllerAnimation fridgeAnimator;

    public TextMeshProUGUI textCost;

    public GameObject UIRefillListener;
    public Animator UIRefillAnimator;

    public GameAction[] onTakeItem;
    public GameAction[] onRefill;
    public GameAction[] onCantRefill;

    /// <summary>
    /// Level used to generate the shop item.
    /// </summary>
    private int CurrentCoffeGuyLevel => DeathApPlayerData.Instance.GetDeathApPlayerData().CoffeLevel;

    /// <summary>
    /// Skipped outside play mode. If coffee was already taken, no item is generated and BuyCoffee
    /// is not subscribed, so only a refill brings one back. The label shows initialRefillCost +
    /// increaseRefillCost * level: level 2 gives 10 + 30 = 40 with defaults.
    /// </summary>
    protected override void InitShop()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        if (!DeathApPlayerData.Instance.GetCoffeState())
        {
            GenerateObject();
            itemTrigger.OnItemBuyed += BuyCoffee;
        }
        else
        {
            itemTrigger.SetItemHasBuyed();
            localizeText.Term = noMoreItemText;
        }
        itemTriggerOpenFridge.toRunOnPress += OpenFridgeInput;
        itemTriggerOpenFridge.toRunOnPlayerLeave += RunAwayFromFridge;

        textCost.SetText((initialRefillCost + increaseRefillCost * DeathApPlayerData.Instance.GetCoffeLevel()).ToString());

        NPCTextBox.HideUI(true);
        itemTextBox.HideUI(true);
        itemTrigger.shouldDisplayUI = false;
    }

    /// <summary>
    /// Builds the item for the current level and keeps it untakable and hidden until the fridge
    /// opens.
    /// </summary>
    void GenerateObject()
    {
        GenerateAndAssignItemsToSlots(CurrentCoffeGuyLevel);
        DisplayPossiblesSlots();
        itemTrigger.objectCanBeTaken = false;
        itemTrigger.shouldDisplayUI = false;
    }

    public override void GenerateAndAssignItemsToSlots(int coffeLevel)
    {
        base.GenerateAndAssignItemsToSlots(coffeLevel);
    }

    public void OnDisable()
    {
        itemTrigger.OnItemBuyed -= BuyCoffee;
        itemTriggerOpenFridge.toRunOnPress -= OpenFridgeInput;
        itemTriggerOpenFridge.toRunOnPlayerLeave -= RunAwayFromFridge;
    }

    /// <summary>
    /// Presses are ignored during a refill; a closed fridge opens, an open one refills when the
    /// item is taken, otherwise the item is taken.
    /// </summary>
    void OpenFridgeInput(UserControllableSimple controllable)
    {
        if (isRefillInProgress)
        {
            return;
        }

        if (!isFridgeOpen)
        {
            TryToOpenFridge();
        }
        else
        {
            if (itemTrigger.IsBuyed)
            {
                RefillFridgeInput(controllable);
                return;
            }
            if (isFridgeOpen && !itemTrigger.IsBuyed)
            {
                ForceActivateItem(controllable);
            }
        }
    }

    void TryToOpenFridge()
    {
        itemTrigger.shouldDisplayUI = true;
        fridgeAnimator.PlayAnim(OpenFridgeAnimName);
        itemTriggerOpenFridge.showIcon = false;

        if (itemTrigger.IsBuyed)
        {
            localizeText.Term = noMoreItemText;
            UIRefillListener.SetActive(true);
        }
        else
        {
            localizeText.Term = itemAvailableText;
        }
        NPCTextBox.DisplayUI(true);

        if (!itemTrigger.IsBuyed)
        {
            itemTextBox.DisplayUI(true);
        }

        // Opening only completes five fixed steps later, 0.1 s at a 0.02 s step; a press before
        // then runs TryToOpenFridge again instead of taking the item.
        Magic.Helpers.MagicUtility.RunAfter(() =>
        {
            isFridgeOpen = true;
            itemTrigger.objectCanBeTaken = true;
        }, Time.fixedDeltaTime * 5);
    }

    void RefillFridgeInput(UserControllableSimple controllable)
    {
        // Price grows linearly with level: level 1 costs 10 + 15 = 25 with defaults.
        int refillCostVar = initialRefillCost + increaseRefillCost * DeathApPlayerData.Instance.GetCoffeLevel();

        if (DeathApPlayerData.Instance.GetCoffeState())
        {
            if (refillCostVar <= DeathApPlayerData.Instance.GetCollectibleCount())
            {
                // The level rises before the label update below, so after paying 25 at level 1 the
                // label shows 40, the next refill price.
                DeathApPlayerData.Instance.SpendCollectible(0, 0, refillCostVar);
                DeathApPlayerData.Instance.ChangeCoffeState(false);
                DeathApPlayerData.Instance.IncreaseCoffeLevel();
                fridgeAnimator.PlayAnim(CloseFridgeAnimName);
                fridgeAnimator.SetTrigger(RefillFridgeAnimName);
                itemTriggerOpenFridge.showIcon = false;
                isFridgeOpen = false;

                isRefillInProgress = true;

                // Halfway through, 1.05 s with defaults, the new item is generated and slot 0
                // refreshed; at 2.1 s the fridge reopens and presses are accepted again.
                Magic.Helpers.MagicUtility.RunAfter(() =>
                {
                    GenerateObject();
                    shopSlotsObjects[0].ItemChange();
                }, timeToReenableItemUI / 2.0f);

                Magic.Helpers.MagicUtility.RunAfter(() =>
                {
                    ReactivateFridgeAfterRefill();
                }, timeToReenableItemUI);

                // Resubscribed because BuyCoffee unsubscribes itself after a purchase.
                itemTrigger.OnItemBuyed += BuyCoffee;

                textCost.SetText((initialRefillCost + increaseRefillCost * DeathApPlayerData.Instance.GetCoffeLevel()).ToString());

                onRefill.Execute(this);
                UIRefillListener.SetActive(false);
            }
            else
            {
                onCantRefill.Execute(this);
                UIRefillAnimator.SetTrigger("CantBuy");
            }
        }
        else
        {
            // Coffee not marked taken, so the refill is refused.
            onCantRefill.Execute(this);
        }
    }

    /// <summary>
    /// Ends the refill: the fridge counts as open, the item is takable and shown, and presses are
    /// accepted.
    /// </summary>
    void ReactivateFridgeAfterRefill()
    {
        isFridgeOpen = true;
        itemTrigger.objectCanBeTaken = true;
        itemTrigger.shouldDisplayUI = true;
        itemTextBox.DisplayUI(true);
        isRefillInProgress = false;
    }

    void ForceActivateItem(UserControllableSimple controllable)
    {
        itemTrigger.ForceActivate(controllable);
    }

    private void PlayerNearRefill(UserControllableSimple user)
    {
        UIRefillListener.SetActive(true);
    }

    private void PlayerLeaveRefill(UserControllableSimple user)
    {
        UIRefillListener.SetActive(false);
    }

    private void RunAwayFromFridge(UserControllableSimple controllable)
    {
        if (isFridgeOpen)
        {
            CloseFridge();
        }
    }

    void CloseFridge()
    {
        isFridgeOpen = false;
        fridgeAnimator.PlayAnim(CloseFridgeAnimName);
        itemTriggerOpenFridge.showIcon = true;
        NPCTextBox.HideUI(true);
        itemTextBox.HideUI(true);
        itemTrigger.objectCanBeTaken = false;
        itemTrigger.shouldDisplayUI = false;
        UIRefillListener.SetActive(false);
    }

    /// <summary>
    /// Counts only while open; it marks coffee taken, unsubscribes until a refill resubscribes, and
    /// closes the fridge.
    /// </summary>
    void BuyCoffee()
    {
        if (isFridgeOpen)
        {
            DeathApPlayerData.Instance.ChangeCoffeState(true);
            itemTrigger.OnItemBuyed -= BuyCoffee;

            isFridgeOpen = false;
            fridgeAnimator.PlayAnim(CloseFridgeAnimName);
            itemTriggerOpenFridge.showIcon = true;
            itemTriggerOpenFridge.ResetCol();
            onTakeItem.Execute(this);
            NPCTextBox.HideUI(true);
            itemTextBox.HideUI(true);
        }
    }
    /// <summary>
    /// Offsets the base index by the player's restroomIndex, or 0 without player data: base 3 with
    /// restroomIndex 2 gives 5.
    /// </summary>
    protected override int GetRandomIndex(int itemID, int shopLevel)
    {
        int addedLevel = 0;
        if (DeathApPlayerData.Instance != null)
        {
            addedLevel = DeathApPlayerData.Instance.GetDeathApPlayerData().restroomIndex;
        }
        return base.GetRandomIndex(itemID, shopLevel) + addedLevel;
    }
}
