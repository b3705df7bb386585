/*
 * Builds the set of unlocked item flags by walking the game's random lists, and keeps a list of
 * unlocked curse IDs. Start initialises every list and collects the active flags.
 * RefreshUnlockedItems refreshes the lists and collects again, announcing each newly found flag as
 * a game-run event. ApplySavedUnlockedItems rebuilds the flags silently and reloads curses from
 * persistent data. Adding a curse asks the curses list whether all curses are now unlocked and, if
 * so, sends an event.
 */
using System;
using System.Collections.Generic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

public class UnlockedItemManager : SingletonNoEdit<UnlockedItemManager>
{
    public UnlockedItemManagerData data;

    private List<Flag> allUnlockedItems = new List<Flag>();
    private List<string> allUnlockedCurses = new List<string>();

    /// <summary>
    /// Read-only views, so callers add curses through AddUnlockedCurse instead of editing the
    /// lists.
    /// </summary>
    public IReadOnlyCollection<Flag> AllUnlockedItems => allUnlockedItems;
    public IReadOnlyCollection<string> AllUnlockedCurses => allUnlockedCurses;


    public void Start()
    {
        foreach (var randomList in data.allItemsRandomLists)
        {
            randomList.Init();
        }

        FillUnlockedItemsFromRandomLists();

        CheckHasUnlockedAllCurses();
    }


    private void OnDestroy()
    {
    }

    public void ApplySavedUnlockedItems()
    {
        // Clearing first means every flag is collected afresh, and since nothing is dispatched, no
        // unlock events are sent.
        allUnlockedItems.Clear();
        FillUnlockedItemsFromRandomLists();

        allUnlockedCurses.Clear();
        // With no saved curses, the list starts empty.
        if(PersistentGameData.instance.GetAllUnlockedCurses() != null)
            PersistentGameData.instance.GetAllUnlockedCurses().CopyToCustomEnumerable(ref allUnlockedCurses);
        else
            allUnlockedCurses = new List<string>();
    }


    /// <summary>
    /// Items are not cleared here, so only flags not already in the list raise an unlock event. An
    /// exception anywhere is logged, and whatever was collected before it stays.
    /// </summary>
    public void RefreshUnlockedItems()
    {
        try
        {
            foreach (var randomList in data.allItemsRandomLists)
            {
                randomList.Init(false);
                randomList.RefreshRandomList();
            }

            FillUnlockedItemsFromRandomLists(true);
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogException(e, this);
        }
    }

    private void FillUnlockedItemsFromRandomLists(bool dispatchEvent = false)
    {
        foreach (var randomList in data.allItemsRandomLists)
        {
            LoopThroughRandomListRecursive(randomList, dispatchEvent);
        }
    }

    private void LoopThroughRandomListRecursive(RandomList randomL, bool dispatchEvent = false)
    {
        LoopThroughContainerRecursive(randomL.allAssets, randomL.init, dispatchEvent);
    }

    /// <summary>
    /// A nested random-list container restarts the walk from that list with its own init flag. An
    /// AND/OR list recurses into each child with the current flag, leaf entries add their flag when
    /// active, and other container types are skipped.
    /// </summary>
    private void LoopThroughContainerRecursive(ObjectContainer container, bool randomListInit, bool dispatchEvent)
    {
        switch (container)
        {
            case RandomListContainer rlC:
                LoopThroughRandomListRecursive(rlC.randomL, dispatchEvent);
                break;
            case AndOrObjectList rlOrAnd:
                foreach (var obC in rlOrAnd.allAssets)
                {
                    LoopThroughContainerRecursive(obC, randomListInit, dispatchEvent);
                }

                break;
            case FlagAndWeight faw:
                // An entry of an initialised list counts by CurrentActiveState, and otherwise by
                // its isInactive field. The Contains check keeps each flag once.
                if ((randomListInit ? faw.CurrentActiveState : !faw.isInactive) && !allUnlockedItems.Contains(faw.flag))
                {
                    allUnlockedItems.Add(faw.flag);

                    if (dispatchEvent)
                    {
                        var itemEvent = new UnlockItemGameRunEvent(1, faw.flag);
                        GameRunManager.singleton.SendGameRunEvent(itemEvent);
                    }
                }

                break;
            // Weapon transformation entries work the same way, but contribute the weapon's flag.
            case WeaponUpgradesList.WeaponTransformationAndWeight weaTransFaw:
                if ((randomListInit ? weaTransFaw.CurrentActiveState : !weaTransFaw.isInactive) &&
                    !allUnlockedItems.Contains(weaTransFaw.weaponInfo.weaponFlag))
                {
                    allUnlockedItems.Add(weaTransFaw.weaponInfo.weaponFlag);

                    if (dispatchEvent)
                    {
                        var itemEvent = new UnlockItemGameRunEvent(1, weaTransFaw.weaponInfo.weaponFlag);
                        GameRunManager.singleton.SendGameRunEvent(itemEvent);
                    }
                }

                break;
        }
    }

    public bool IsItemUnlocked(Flag flag)
    {
        return allUnlockedItems.Contains(flag);
    }

    public void AddUnlockedCurse(string curseID)
    {
        // A duplicate ID is not added, but the all-curses check still runs.
        if (!allUnlockedCurses.Contains(curseID))
        {
            allUnlockedCurses.Add(curseID);
        }

        CheckHasUnlockedAllCurses();
    }
    
    private void CheckHasUnlockedAllCurses()
    {
        // The check asks the curses list, not allUnlockedCurses, and sends the event on every call
        // once it passes.
        if (CursesSettings.Instance.currentCursesList.AreAllCursesUnlocked())
        {
            GameRunEvent evt = new AllCursesUnlockedGameRunEvent();
            GameRunManager.singleton.SendGameRunEvent(evt);
        }
    }

    public bool IsCurseUnlocked(string curseID)
    {
        return allUnlockedCurses.Contains(curseID);
    }
}
