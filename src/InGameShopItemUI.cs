/// <summary>The panel of a shop item: what the item shows and costs, and whether the user can pay it.</summary>
public class InGameShopItemUI : InGameBuyableItemUI
{
    protected BuyableItem associatedItem;

    public virtual void InitUI(InGameShopItemTrigger trigger, BuyableItem item)
    {
        myTrigger = trigger;
        associatedItem = item;
        if (item != null)
            UpdateItemInformation(item.itemSprite, item.itemNameTerm, item.itemDescriptionTerm, item.price, null);
    }

    public override bool CanBuyItem(UserControllableSimple user)
    {
        return associatedItem != null ? associatedItem.CanBuyItem(user) : base.CanBuyItem(user);
    }
}
