using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// An item sold in the shops: what it shows, what it costs in which currencies, and what is done
/// to the buyer when it is bought.
/// </summary>
public class BuyableItem : ScriptableObject
{
    [Serializable]
    public class ItemPrice
    {
        public int currencyType;
        public HandleInt costHandle = new HandleInt(0, "Cost", typeof(ItemPrice));
    }

    public Sprite itemSprite;

    public string itemNameTerm;

    public string itemDescriptionTerm;

    public List<ItemPrice> price = new List<ItemPrice>();

    public List<GameAction> toDoOnTake = new List<GameAction>();

    public MagicAsset visualPrefab;

    public List<MagicAsset> MagicAssetsDependencies = new List<MagicAsset>();

    public virtual bool CanBuyItem(UserControllableSimple user)
    {
        foreach (ItemPrice itemPrice in price)
        {
            if (!PlayerData.instance.HasEnoughCollectible(user.PlayerIdInputs, itemPrice.currencyType, itemPrice.costHandle.GetValue(user.controller)))
                return false;
        }
        return true;
    }

    /// <summary>
    /// With checkPrice false the price is neither checked nor spent: the caller paid it.
    /// </summary>
    public virtual bool BuyItem(UserControllableSimple user, bool checkPrice = true, bool justLooted = true)
    {
        if (checkPrice)
        {
            if (!CanBuyItem(user))
                return false;
            foreach (ItemPrice itemPrice in price)
                PlayerData.instance.SpendCollectible(user.PlayerIdInputs, itemPrice.currencyType, itemPrice.costHandle.GetValue(user.controller));
        }
        toDoOnTake.Execute(user);
        PlayerData.instance.AddNewItemInInventory(user.PlayerIdInputs, this);
        return true;
    }

    /// <summary>
    /// Appends the value texts of what is done on take, for the description's placeholders.
    /// </summary>
    public void FillValuesAsString(ref List<string> values)
    {
        toDoOnTake.FillGameActionValues(ref values);
    }

    public virtual GameObject GetVisualPrefabInstance(Transform parent)
    {
        if (visualPrefab == null || string.IsNullOrEmpty(visualPrefab.Guid))
            return null;
        return PoolManager.Instantiate(visualPrefab, parent).Item1;
    }
}
