using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The in-run shop as its prefab holds it: the shop, its slots (a trigger with its
    /// interaction point, the item's visual and the price panel) and its upgrade stand; and the
    /// plainest items to sell.
    /// </summary>
    public static class EconomyShop
    {
        /// <summary>An item priced in the main currency that runs its actions on the buyer, shown by its title and description (terms "Shop/" and its name).</summary>
        public static DABuyableItem Item(string name, string title, string description, int price, params GameAction[] toDoOnTake)
        {
            DABuyableItem item = ScriptableObject.CreateInstance<DABuyableItem>();
            item.name = name;
            item.itemNameTerm = ContractsData.Term("Shop/" + name, title);
            item.itemDescriptionTerm = ContractsData.Term("Shop/" + name + "_Desc", description);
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

        /// <summary>
        /// The in-run shop: one slot three metres apart for each list of items, a slot drawing one
        /// item of its list (the same list at every shop level); slotsOnStart of them shown. A
        /// slot of weapons is a weapon slot.
        /// </summary>
        public static DAInGameShop Shop(int id, Vector3 position, int slotsOnStart, params BuyableItem[][] slotItems)
        {
            GameObject root = new GameObject("InGameShop");
            root.SetActive(false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            DAInGameShop shop = root.AddComponent<DAInGameShop>();
            shop.ID = id;
            // Bought through its menu, entered at its middle; the slots, each on its holder, stand three metres apart around it.
            shop.type = DAInGameShop.EShopType.Menu;
            shop.itemOffset = 3f;
            root.transform.position = position + new Vector3(1.5f * (slotsOnStart - 1), 0f, 0f);
            shop.menuEnterListener = WorldElements.Interactable("ShopMenu", root.transform.position);
            shop.menuEnterListener.transform.parent.SetParent(root.transform, true);
            shop.influenceTarget = root.AddComponent<LockCameraActivable>();
            shop.menuUI = Child("Menu", root.transform);
            shop.menuUI.SetActive(false);
            shop.shopSlotsObjects = new List<InGameShopItemTrigger>();
            shop.ChildObject = new GameObject[0];
            shop.weaponBackupSlot = new Transform[0];
            shop.shopData = ScriptableObject.CreateInstance<DAInGameShopData>();
            shop.shopData.avaibleSlotsOnStart = slotsOnStart;
            shop.shopData.toDoOnBuyItemUpgradeShop = new GameAction[0];
            for (int i = 0; i < slotItems.Length; i++)
            {
                RandomList list = ScriptableObject.CreateInstance<RandomList>();
                foreach (BuyableItem item in slotItems[i])
                {
                    list.allAssets.allAssets.Add(new BuyableItemAndWeight { item = item });
                }
                DAInGameShopData.ShopSlot slot = new DAInGameShopData.ShopSlot();
                slot.itemsDependingOnShopLevel.Add(list);
                shop.shopData.shopSlots.Add(slot);
                Slot(null, root.transform.position, Child("SlotHolder", root.transform).transform, slotItems[i][0] is DAWeaponBuyableItem);
            }
            root.SetActive(true);
            return shop;
        }

        /// <summary>
        /// The shop's upgrade stand: one step priced in the main currency, after which the shop
        /// fades out, draws its items again and shows a slot more.
        /// </summary>
        public static DAShopUpgrade Upgrade(DAInGameShop shop, Vector3 position, int price)
        {
            BuyableItem.ItemPrice cost = new BuyableItem.ItemPrice { currencyType = CollectibleType.GOLD };
            cost.costHandle.defaultValue = price;
            DAInGameShopData.UpgradeShopPrice step = new DAInGameShopData.UpgradeShopPrice();
            step.upgradePrice.Add(cost);
            shop.shopData.upgradeShopSteps.Add(step);
            shop.resupplyShopOnUpgrade = true;

            // Woken again to follow the stand, as a shop whose field holds it wakes.
            bool active = shop.gameObject.activeSelf;
            shop.gameObject.SetActive(false);
            // Not under the shop's controller, whose triggers are all item slots.
            GameObject root = new GameObject("ShopUpgrade");
            root.SetActive(false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            DAShopUpgrade upgrade = root.AddComponent<DAShopUpgrade>();
            upgrade.shop = shop;
            upgrade.data = ScriptableObject.CreateInstance<InGameShopItemTriggerData>();
            upgrade.selectionVFX = Child("Selection", root.transform);
            upgrade.inputListerner = Child("Interact", root.transform).AddComponent<InputListener>();
            DaShopUpgradeUI panel = FirstScene.Module<DaShopUpgradeUI>("UpgradePanel", root.transform);
            // The price shows in the buy section, hidden at the last level, where the text tells it.
            panel.buySection = FirstScene.UI("Buy", panel.transform);
            panel.TMPCostText = new[] { FirstScene.UI("Cost", panel.buySection.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>() };
            panel.descriptionText = FirstScene.UI("Description", panel.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            shop.shopData.upgradeShopLocKey = ContractsData.Term("Shop/Upgrade", "Upgrade the shop");
            shop.shopData.maxLevelShopLocKey = ContractsData.Term("Shop/MaxLevel", "The shop is at its best");
            panel.onCannotBuy = new GameAction[0];
            upgrade.uiInfo = panel;
            shop.shopUpgrade = upgrade;
            root.SetActive(true);
            shop.gameObject.SetActive(active);
            return upgrade;
        }

        public static DAShopItemTrigger Slot(BuyableItem item, Vector3 position, Transform shop = null, bool weapon = false)
        {
            GameObject root = new GameObject("ShopSlot");
            root.SetActive(false);
            root.transform.SetParent(shop, false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            DAShopItemTrigger slot;
            if (weapon)
            {
                DAShopWeaponTrigger weaponSlot = root.AddComponent<DAShopWeaponTrigger>();
                weaponSlot.randomFlag = root.AddComponent<RandomFlagBehaviour>();
                slot = weaponSlot;
            }
            else
            {
                slot = root.AddComponent<DAShopItemTrigger>();
            }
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
            panel.descriptionText = FirstScene.UI("Description", panel.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            panel.discountVisual = FirstScene.UI("Discount", panel.transform);
            panel.onCannotBuy = new GameAction[0];
            if (weapon)
            {
                panel.weaponDisplay = WeaponsScreens.Badges(DeathAndBoss.Filled(FirstScene.Module<WeaponComparisonUI>("WeaponDisplay", panel.transform)));
            }
            slot.uiInfo = panel;
            slot.onBuyWithoutSwapMenu.Add(RunAchievements.Send<EquipWeaponGameRunEventCreator>());

            root.SetActive(true);
            if (item != null)
            {
                slot.AssociatedBuyableItem = item;
            }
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
