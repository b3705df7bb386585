/*
 * Halves every price entry when the item is flagged as a discount, both when checking
 * affordability and when paying. On a discounted purchase the halved amounts are spent here, and
 * the base purchase is then called with checkPrice false.
 */
using UnityEngine;

public class DABuyableItem : BuyableItem
{
    public Color itemColor;
    [HideInInspector]
    public bool isDiscount;

    public override bool BuyItem(UserControllableSimple user, bool checkPrice = true, bool justLooted = true)
    {
        if (!CanBuyItem(user))
            return false;

        if (isDiscount)
        {
            for (int i = 0; i < price.Count; i++)
            {
                // The cost is read from the first player's controller, not the buyer's, and halved
                // the same way as in CanBuyItem.
                PlayerData.instance.SpendCollectible(user.PlayerIdInputs, price[i].currencyType, price[i].costHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller) / 2);
            }


            return base.BuyItem(user, false, justLooted);
        }

        return base.BuyItem(user, checkPrice, justLooted);
    }

    public override bool CanBuyItem(UserControllableSimple user)
    {
        for (int i = 0; i < price.Count; i++)
        {
            int cost = price[i].costHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller);

            // Integer division rounds down, so a cost of 5 becomes 2 and a cost of 1 becomes 0.
            if (isDiscount) { cost /= 2; }

            if (!PlayerData.instance.HasEnoughCollectible(user.PlayerIdInputs, price[i].currencyType, cost))
                return false;
        }

        return true;
    }
}
