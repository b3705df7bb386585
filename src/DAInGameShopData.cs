/*
 * Per-shop configuration read by the shop: localization keys, a discount switch, the starting slot
 * count, upgrade prices per step, actions run on upgrade and on each purchase, and per-slot
 * weighted lists indexed by shop level, the last list reused above its count.
 */
using System;
using System.Collections.Generic;
using Magic.Actions;
using Magic.Helpers;
using UnityEngine;

public class DAInGameShopData : GameData
{
    [System.Serializable]
    public class UpgradeShopPrice
    {
        public List<BuyableItem.ItemPrice> upgradePrice = new List<BuyableItem.ItemPrice>();
    }

    [System.Serializable]
    public class ShopSlot
    {
        public List<RandomList> itemsDependingOnShopLevel = new List<RandomList>();
    }
    
    [I2Term]
    public string upgradeShopLocKey;
    [I2Term]
    public string maxLevelShopLocKey;

    public bool canHaveDiscounts = true;

    public int avaibleSlotsOnStart = 2;

    public List<UpgradeShopPrice> upgradeShopSteps = new List<UpgradeShopPrice>();
    public GameAction[] toDoOnBuyItemUpgradeShop;
    
    public List<ShopSlot> shopSlots = new List<ShopSlot>();

    public List<GameAction> toDoOnBuyItem = new List<GameAction>();
}
