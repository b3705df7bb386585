using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A shop slot as the in-run shop prefab holds it: the trigger with its interaction point,
    /// the item's visual and the price panel; and the plainest items to sell.
    /// </summary>
    public static class EconomyShop
    {
        /// <summary>An item priced in the main currency that runs its actions on the buyer.</summary>
        public static DABuyableItem Item(string name, int price, params GameAction[] toDoOnTake)
        {
            DABuyableItem item = ScriptableObject.CreateInstance<DABuyableItem>();
            item.name = name;
            item.itemNameTerm = name;
            BuyableItem.ItemPrice cost = new BuyableItem.ItemPrice { currencyType = CollectibleType.GOLD };
            cost.costHandle.defaultValue = price;
            item.price.Add(cost);
            item.toDoOnTake.AddRange(toDoOnTake);
            return item;
        }

        /// <summary>A heal of the buyer by the amount, as a life pod sold in the shop.</summary>
        public static GameAction Heal(float amount)
        {
            Status_ModifyHealth_Action heal = ScriptableObject.CreateInstance<Status_ModifyHealth_Action>();
            heal.healthValueHandle.defaultValue = amount;
            return heal;
        }

        public static DAShopItemTrigger Slot(BuyableItem item, Vector3 position)
        {
            GameObject root = new GameObject("ShopSlot");
            root.SetActive(false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            DAShopItemTrigger slot = root.AddComponent<DAShopItemTrigger>();
            slot.itemVisual = Child("ItemVisual", root.transform);
            slot.selectionVFX = Child("Selection", root.transform);
            slot.selectionVFX.SetActive(false);
            slot.itemBackground = Child("Background", root.transform).AddComponent<SpriteRenderer>();
            slot.inputListerner = Child("Interact", root.transform).AddComponent<InputListener>();
            slot.inputListerner.radius = 1.5f;

            DAInGameShopItemUI panel = FirstScene.Module<DAInGameShopItemUI>("PricePanel", root.transform);
            panel.basicDisplay = FirstScene.UI("Basic", panel.transform);
            panel.buySection = FirstScene.UI("Buy", panel.transform);
            panel.TMPCostText = new[] { FirstScene.UI("Cost", panel.buySection.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>() };
            panel.nameText = FirstScene.UI("Name", panel.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            panel.discountVisual = FirstScene.UI("Discount", panel.transform);
            panel.onCannotBuy = new GameAction[0];
            slot.uiInfo = panel;

            root.SetActive(true);
            slot.AssociatedBuyableItem = item;
            return slot;
        }

        private static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
