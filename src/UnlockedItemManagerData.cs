/*
 * Data asset listing the random lists that UnlockedItemManager walks to find unlocked items.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockedItemManagerData : GameData {
    public List<RandomList> allItemsRandomLists = new List<RandomList>();
}
