/*
 * Tracks the temporary items the player carries and resolves each one as won or lost.
 * AddTemporaryItem runs an item's obtain actions and starts its carry actions. A hit resolves
 * ON_HIT items as lost, entering a finish room resolves TO_LEVEL_END items as won, and
 * OnInteractElevator resolves ELEVATOR_INTERACT items as won. Each outcome stops the item's carry
 * actions and removes it from the list, and releasing to the pool clears the list.
 */
using System.Collections;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Sirenix.OdinInspector;
using UnityEngine;

public class TemporaryItemHolder : MagicBehavior, IOnStart, IOnDestroy, IPooled
{
    public List<TemporaryItemData> currentTemporaryItemsCarried = new List<TemporaryItemData>();
    public DamageReceiver damageReceiver;


    public void OnStart()
    {
        damageReceiver.OnReceiveHit += OnReceiveHit;
        // Both the hit and room subscriptions are undone on destroy.
        DALevelManager.singleton.onEnterRoom -= OnEnterRoom;
        // Removing before adding keeps the room handler from being registered twice if OnStart
        // runs more than once.
        DALevelManager.singleton.onEnterRoom += OnEnterRoom;
    }

    public void OnDestroyBehavior()
    {
        damageReceiver.OnReceiveHit -= OnReceiveHit;
        // The level manager may already be gone when the player is destroyed after it.
        if (DALevelManager.singleton != null)
            DALevelManager.singleton.onEnterRoom -= OnEnterRoom;
    }

    public bool OnInteractElevator()
    {
        // Reports whether any item was resolved by comparing the count before and after. For
        // example, carrying 3 items with one set to ELEVATOR_INTERACT returns true and leaves 2.
        var oldCount = currentTemporaryItemsCarried.Count;
        CheckWinItemType(TemporaryItemData.EWinBehavior.ELEVATOR_INTERACT);
        return oldCount != currentTemporaryItemsCarried.Count;
    }

    public void AddTemporaryItem(TemporaryItemData item)
    {
        // A null item is still added. The null-conditional calls then do nothing.
        currentTemporaryItemsCarried.Add(item);
        item?.onObtainItem?.Execute(this);
        item?.duringCarryActions?.StartAll(this);
    }

    private void OnReceiveHit(FightCollider fightCol)
    {
        // Walks backwards because OnLoseItem removes from this same list, and each removal shifts
        // later entries down.
        for (var i = currentTemporaryItemsCarried.Count - 1; i >= 0; i--)
        {
            if (currentTemporaryItemsCarried[i]?.loseBehavior == TemporaryItemData.ELoseBehavior.ON_HIT)
            {
                OnLoseItem(currentTemporaryItemsCarried[i]);
            }
        }
    }

    private void OnEnterRoom(Magic.RoomEditor.RoomData roomData)
    {
        // Only a room marked isFinishRoom in the current layout, found by the room's graph index,
        // triggers the win check.
        if (!DALevelManager.singleton.currentLevelLayout.rooms[roomData.runtimeIndexInGraph].isFinishRoom)
            return;

        CheckWinItemType(TemporaryItemData.EWinBehavior.TO_LEVEL_END);
    }

    private void CheckWinItemType(TemporaryItemData.EWinBehavior winBehavior)
    {
        for (var i = currentTemporaryItemsCarried.Count - 1; i >= 0; i--)
        {
            if (currentTemporaryItemsCarried[i]?.winBehavior == winBehavior)
            {
                OnWinItem(currentTemporaryItemsCarried[i]);
            }
        }
    }

    private void OnWinItem(TemporaryItemData item)
    {
        item?.onCarryItemSuccessfully.Execute(this);
        item?.duringCarryActions?.StopAll(this);
        // Remove takes out the first equal entry rather than the one at index i, and the backward
        // loops still reach every match. With [A, B, A], both A entries are resolved.
        currentTemporaryItemsCarried.Remove(item);
    }

    private void OnLoseItem(TemporaryItemData item)
    {
        if (item == null)
            return;

        item?.onLoseItem.Execute(this);
        item?.duringCarryActions?.StopAll(this);
        currentTemporaryItemsCarried.Remove(item);
    }


    #region DEPENDENCIES

    protected override void LinkAllDependencies()
    {
        if (damageReceiver == null)
        {
            // Searches the whole hierarchy under the root, not only this controller's children,
            // and only when nothing is assigned.
            damageReceiver = controller.transform.root.GetComponentInChildren<DamageReceiver>();
        }
    }

    #endregion


    public IEnumerator OnPrePool()
    {
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
    }

    public void OnRelease()
    {
        // Clears the carried items without running their lose actions or stopping their carry
        // actions.
        currentTemporaryItemsCarried.Clear();
    }
}
