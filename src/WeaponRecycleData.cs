/*
 * Finds the currency type and amount paid for recycling a weapon. A per-weapon price table matched
 * by flag takes precedence; otherwise a table chosen by rarity is used. Within either table, the
 * entry is picked by weapon level, and a missing rarity or level logs an error and yields (0, 0).
 */
using CYVATRA.InspectorDisplay;
using System;
using System.Collections.Generic;
using UnityEngine;
using Magic;
using Magic.Gameplay;
using Magic.Helpers;
using Magic.UI;

public class WeaponRecycleData : GameData
{
    [Serializable]
    public class SpecificPriceByWeapon
    {
        [HideInInspector]
        public string groupName = "Weapon";
        public Flag weaponFlag;

        public List<Price> priceByLevel = new List<Price>();
    }

    [Serializable]
    public class PriceList
    {
        [HideInInspector]
        public string groupName = "Rarity";
        public List<Price> priceList = new List<Price>();
    }
 
    [Serializable]
    public class Price
    {
        [HideInInspector]
        public string groupName = "Level 0";

        [Collectible]
        public int currencyType;
        [Min(0)]
        public int currencyValue;
    }

    /// <summary>
    /// Indexed by rarity value; each entry's list is then indexed by weapon level.
    /// </summary>
    public List<PriceList> recyclePriceByRarity = new List<PriceList>();
    public List<SpecificPriceByWeapon> recyclePriceByWeapons = new List<SpecificPriceByWeapon>();

    /// <summary>
    /// Gets the currency type and price for weapon.
    /// </summary>
    /// <returns>The currency type and price for weapon.</returns>
    /// <param name="weapon">Weapon.</param>
    /// <param name="weaponLevel">Weapon level.</param>
    /// <param name="weaponRarity">Weapon rarity.</param>
    public (int currencyType, int currencyValue) GetCurrencyTypeAndPriceForWeapon(Flag weapon, int weaponLevel, int weaponRarity)
    {
        // The first entry whose flag equals the weapon wins, and its level table is used even when
        // the level is out of range there; the rarity table is not tried as a fallback.
        foreach (SpecificPriceByWeapon info in recyclePriceByWeapons)
        {
            if(info.weaponFlag == weapon)
            {
                return GetPriceForLevel(info.priceByLevel, weaponLevel);
            }
        }
        return GetPriceForRarirty(recyclePriceByRarity, weaponRarity, weaponLevel);
    }

    private (int currencyType, int currencyValue) GetPriceForRarirty(List<PriceList> priceByRarirty, int weaponRarity, int weaponLevel)
    {
        // Example: rarity 1 and level 2 read recyclePriceByRarity[1].priceList[2], while rarity 5
        // with only three entries logs and returns (0, 0).
        if (0 <= weaponRarity && weaponRarity < priceByRarirty.Count)
        {
            PriceList current = priceByRarirty[weaponRarity];
            return GetPriceForLevel(current.priceList, weaponLevel);
        }
        else
        {
            MagicDebug.DebugLogError($"There is no rarity {weaponRarity} in Recycle price !", this);
            return (0, 0);
        }
    }

    private (int currencyType, int currencyValue) GetPriceForLevel(List<Price> priceByLevel, int weaponLevel)
    {
        // Negative levels are rejected the same way as levels past the end of the list.
        if (0 <= weaponLevel && weaponLevel < priceByLevel.Count)
        {
            Price price = priceByLevel[weaponLevel];
            return (price.currencyType, price.currencyValue);
        }
        else
        {
            MagicDebug.DebugLogError($"There is no level {weaponLevel} in Recycle price !", this);
            return (0, 0);
        }
    }
}
