/*
 * Upgrade UI that, after the base update, writes each price's value for the first player into the
 * matching cost text; text slots beyond the price count keep their content.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DaShopUpgradeUI : InGameBuyableItemUI
{
    public TextMeshProUGUI[] TMPCostText;

    protected override void UpdateItemInformation(Sprite sprite, string name, string description, List<BuyableItem.ItemPrice> prices, List<BuyableItem.ItemPrice> actionPrices)
    {
        base.UpdateItemInformation(sprite, name, description, prices, actionPrices);

        for (int i = 0; i < TMPCostText.Length; i++)
        {
            if (i < prices.Count)
            {
                float costInFloat = prices[i].costHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller);

                TMPCostText[i].SetText(costInFloat.ToString());
            }
        }

    }


}
