using System.Collections.Generic;
using I2.Loc;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel over something for sale in the world: its picture, name, description and, when
/// ShouldDisplayBuySection, its prices. Names and descriptions are localization terms.
/// </summary>
public class InGameBuyableItemUI : UIModule
{
    public Image itemImage;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI descriptionText;
    public GameObject buySection;
    /// <summary>One per price, showing the price's currency.</summary>
    public Image[] currencyImages;
    public GameAction[] onCannotBuy;

    protected InGameShopItemTrigger myTrigger;
    protected List<BuyableItem.ItemPrice> prices;
    protected List<BuyableItem.ItemPrice> actionPrices;

    public bool ShouldDisplayBuySection { get; set; } = true;

    /// <summary>No price list is shown as an empty one.</summary>
    public virtual void InitUI(InGameShopItemTrigger trigger, Sprite sprite, string name, string description, List<BuyableItem.ItemPrice> priceList = null, List<BuyableItem.ItemPrice> actionPriceList = null)
    {
        myTrigger = trigger;
        UpdateItemInformation(sprite, name, description, priceList ?? new List<BuyableItem.ItemPrice>(), actionPriceList);
    }

    /// <summary>True when the user has every currency of every price; otherwise runs onCannotBuy.</summary>
    public bool TryToBuy(UserControllableSimple user)
    {
        if (CanBuyItem(user))
            return true;
        onCannotBuy?.Execute(this);
        return false;
    }

    public virtual bool CanBuyItem(UserControllableSimple user)
    {
        if (prices == null || user == null)
            return prices == null;
        foreach (BuyableItem.ItemPrice price in prices)
        {
            int cost = price.costHandle.GetValue(myTrigger ? myTrigger.controller : user.controller);
            if (!PlayerData.instance.HasEnoughCollectible(user.PlayerIdInputs, price.currencyType, cost))
                return false;
        }
        return true;
    }

    /// <summary>Shows the buy section with each price's currency, or hides it.</summary>
    public virtual void UpdatePrice()
    {
        bool show = ShouldDisplayBuySection && prices != null;
        if (buySection)
            buySection.SetActive(show);
        if (!show || currencyImages == null)
            return;
        for (int i = 0; i < currencyImages.Length; i++)
        {
            bool used = i < prices.Count;
            currencyImages[i].gameObject.SetActive(used);
            List<Sprite> sprites = SingletonSerializedScriptableObject<CollectibleSpritesList>.Instance.collectiblesSprites;
            if (used && prices[i].currencyType >= 0 && prices[i].currencyType < sprites.Count)
                currencyImages[i].sprite = sprites[prices[i].currencyType];
        }
    }

    protected virtual void UpdateItemInformation(Sprite sprite, string name, string description, List<BuyableItem.ItemPrice> prices, List<BuyableItem.ItemPrice> actionPrices)
    {
        this.prices = prices;
        this.actionPrices = actionPrices;
        if (itemImage)
        {
            itemImage.gameObject.SetActive(sprite != null);
            itemImage.sprite = sprite;
        }
        if (nameText)
            nameText.SetText(Translate(name));
        if (descriptionText)
            descriptionText.SetText(Translate(description));
        UpdatePrice();
    }

    private static string Translate(string term)
    {
        return string.IsNullOrEmpty(term) ? string.Empty : LocalizationManager.GetTermTranslation(term) ?? term;
    }
}
