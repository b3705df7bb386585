/*
 * Shows a shop item's name, description and prices, switching between a plain panel and a weapon
 * comparison panel. The comparison panel is used when the item is a weapon with a fixed, selected
 * flag. Shown and checked prices are halved when the item's isDiscount flag is set.
 * UpdateItemInformation caches its last arguments so that DisplayUI, Near and the price modifier
 * callback can redraw with the same data. OnEnable redraws once and registers for changes to the
 * "ItemPrice/ShopPrice" modifier list, and OnDisable makes the matching call with false.
 */
using System.Collections.Generic;
using DG.Tweening;
using Magic;
using TMPro;
using UnityEngine;

public class DAInGameShopItemUI : InGameShopItemUI
{
    /// <summary>
    /// One text per price slot; UpdatePrice fills slot i from price i and leaves slots beyond the
    /// price count untouched.
    /// </summary>
    public TextMeshProUGUI[] TMPCostText;
    public GameObject basicDisplay;
    public WeaponComparisonUI weaponDisplay;
    public GameObject discountVisual;
    /// <summary>
    /// Null when the item is not a DAWeaponBuyableItem, which sends UpdateItemInformation down the
    /// plain-panel branch.
    /// </summary>
    protected DAWeaponBuyableItem WeaponAssociatedItem => associatedItem as DAWeaponBuyableItem;
    public GameObject basicshopArrow;
    public GameObject weaponshopArrow;

    /// <summary>
    /// Last arguments given to UpdateItemInformation, replayed whenever the display has to be
    /// rebuilt.
    /// </summary>
    private Sprite baseSprite;
    private string baseName;
    private string baseDescription;
    private int weaponLevel;
    private List<BuyableItem.ItemPrice> basePrices;
    private List<BuyableItem.ItemPrice> baseActionPrices;
    /// <summary>
    /// Becomes true after the first UpdateItemInformation call; DisplayUI replays the cache only
    /// once it is set.
    /// </summary>
    private bool isInit = false;

    public void OnEnable()
    {
        // Redrawing before registering makes modifiers already active take effect immediately.
        OnModifierChanged();
        GlobalDataModifierManager.singletonNoGet.RegisterOnModifiersListChange("ItemPrice/ShopPrice", OnModifierChanged, true);
    }

    public void OnDisable()
    {
        GlobalDataModifierManager.singletonNoGet.RegisterOnModifiersListChange("ItemPrice/ShopPrice", OnModifierChanged, false);
    }

    public override void InitUI(InGameShopItemTrigger trigger, BuyableItem item)
    {
        base.InitUI(trigger, item);
        DAShopItemTrigger gameItemTrigger = trigger as DAShopItemTrigger;
        if (gameItemTrigger != null)
        {
            // The level is stored both here, for the comparison panel, and on the weapon item,
            // whose TryBuy passes it to ChangeWeapon and to the swap menu.
            this.weaponLevel = gameItemTrigger.WeaponLevel;
            DAWeaponBuyableItem weaponContents = associatedItem as DAWeaponBuyableItem;

            if (weaponContents != null)
            {
                weaponContents.weaponLevel = gameItemTrigger.WeaponLevel;
            }
        }
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        if (WeaponAssociatedItem)
        {
            // The cached redraw needs a prior UpdateItemInformation call, otherwise the cache
            // holds nothing to replay.
            if (isInit)
            {
                UpdateItemInformation(baseSprite, baseName, baseDescription, basePrices, baseActionPrices);
            }
            if (WeaponAssociatedItem.DisplaySpecificWeapon)
            {
                weaponDisplay.DisplayUI(true);
            }
        }
    }

    /// <summary>
    /// Checks every price entry against the user's collectibles, halving each one for discounted
    /// items. The first shortfall returns false, and a missing price list also returns false.
    /// </summary>
    public override bool CanBuyItem(UserControllableSimple user)
    {
        if (prices == null)
        {
            return false;
        }
        bool isDiscounted = false;

        if (associatedItem is DABuyableItem dabuyable && dabuyable.isDiscount)
        {
            isDiscounted = true;
        }

        for (int i = 0; i < prices.Count; i++)
        {
            // The cost is evaluated against the first player's controller, while the balance
            // checked is the user's.
            int valueToCheck = prices[i].costHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller);

            //Si l’item est en réduction.
            if (isDiscounted)
            {
                // Integer division rounds down: a cost of 7 is checked as 3.
                valueToCheck = valueToCheck / 2;
            }

            if (!PlayerData.instance.HasEnoughCollectible(user.PlayerIdInputs, prices[i].currencyType, valueToCheck))
            {
                return false;
            }
        }

        return true;
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        // The comparison panel is hidden for any weapon item, whether or not DisplayUI showed it.
        if (WeaponAssociatedItem)
        {
            weaponDisplay.Hide();
        }
    }

    /// <summary>
    /// Redraws from the cache once for each modifier entry that targets "ItemPrice/ShopPrice", so
    /// two such entries cause two redraws and none causes no redraw.
    /// </summary>
    private void OnModifierChanged()
    {
        GlobalDataModifierManager myModifiertManager = GlobalDataModifierManager.singleton;
        if (myModifiertManager.CurrentModifiers.Count > 0)
        {
            for (int i = 0; i < myModifiertManager.CurrentModifiers.Count; i++)
            {
                for (int x = 0; x < myModifiertManager.CurrentModifiers[i].modifiers.Count; ++x)
                {
                    if (myModifiertManager.CurrentModifiers[i].modifiers[x].touchedVariable == "ItemPrice/ShopPrice")
                    {
                        UpdateItemInformation(baseSprite, baseName, baseDescription, basePrices, baseActionPrices);
                    }
                }
            }
        }
    }

    private void Near(UserControllableSimple user)
    {
        // Only weapon items are redrawn from the cached data when a user comes near.
        if (WeaponAssociatedItem != null)
        {
            UpdateItemInformation(baseSprite, baseName, baseDescription, basePrices, baseActionPrices);
        }
    }

    /// <summary>
    /// Met à jour la visibilité du visuel de discount.
    /// </summary>
    public void UpdateDiscountDisplay()
    {
        if (discountVisual == null)
        {
            return;
        }

        // The weapon comparison panel is updated as well, so both visuals follow the item's
        // isDiscount flag.
        if (associatedItem is DABuyableItem dabuyable && dabuyable.isDiscount)
        {
            discountVisual.SetActive(true);
        }
        else
        {
            discountVisual.SetActive(false);
        }

        if (weaponDisplay != null)
        {
            weaponDisplay.UpdateDiscountDisplay(associatedItem);
        }
    }

    protected override void UpdateItemInformation(Sprite sprite, string name, string description, List<BuyableItem.ItemPrice> prices, List<BuyableItem.ItemPrice> actionPrices)
    {
        // Weapon items with a selected flag get the comparison panel and the weapon-shop arrow;
        // every other item gets the plain panel and the basic arrow.
        if (WeaponAssociatedItem != null && WeaponAssociatedItem.DisplaySpecificWeapon)
        {
            basicDisplay.SetActive(false);
            weaponDisplay.gameObject.SetActive(true);
            if (PlayerSpawner.GetFirstPlayer())
            {
                // Only the first price entry feeds the comparison, so prices needs at least one
                // entry whenever a first player exists.
                int amount = prices[0].costHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller);

                if (associatedItem is DABuyableItem dabuyable && dabuyable.isDiscount)
                {
                    this.discountVisual.SetActive(true);
                    // The discount halves and clamps to 1: 9 becomes 4, and 1 becomes 1 rather
                    // than 0.
                    amount = Mathf.Max(1, amount / 2);
                }

                this.weaponDisplay.DisplayWeaponComparisonFor(WeaponAssociatedItem.weaponFlag, weaponLevel, amount, PlayerSpawner.GetFirstPlayer().fight as PlayerMeleeFightComponent);
            }

            if (basicshopArrow)
            {
                basicshopArrow?.SetActive(false);
            }

            if (weaponshopArrow)
            {
                weaponshopArrow?.SetActive(true);
            }
        }
        else
        {
            if (basicDisplay)
            {
                basicDisplay.SetActive(true);
            }

            if (weaponDisplay)
            {
                weaponDisplay.gameObject.SetActive(false);
            }

            if (basicshopArrow)
            {
                basicshopArrow.SetActive(true);
            }

            if (weaponshopArrow)
            {
                weaponshopArrow?.SetActive(false);
            }
        }
        // The arguments are cached after drawing, and isInit is set last, which enables replays
        // from DisplayUI, Near and modifier changes.
        base.UpdateItemInformation(sprite, name, description, prices, actionPrices);
        UpdatePrice();
        baseSprite = sprite;
        baseName = name;
        baseDescription = description;
        basePrices = prices;
        baseActionPrices = actionPrices;
        isInit = true;
    }

    public override void UpdatePrice()
    {
        base.UpdatePrice();
        if (prices == null)
        {
            return;
        }
        // Texts are written only while the buy section is shown, and costs are read from the
        // trigger's controller.
        if (ShouldDisplayBuySection)
        {
            for (int i = 0; i < TMPCostText.Length; i++)
            {
                if(i< prices.Count)
                {
                    float costInFloat = prices[i].costHandle.GetValue(myTrigger.controller);

                    if (associatedItem is DABuyableItem dabuyable && dabuyable.isDiscount)
                    {
                        // Discounted costs are truncated to an integer, halved and clamped to at
                        // least 1: 7 shows 3, and 1 shows 1.
                        costInFloat = Mathf.Max(1, (int)costInFloat / 2);
                    }
                    TMPCostText[i].SetText(costInFloat.ToString());
                }
            }
        }
    }
}
