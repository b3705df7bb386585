/*
 * Runs an in-game shop that waits for the first player, then rolls one item per slot from weighted
 * lists chosen by shop level and seeded from the level seed, shows as many slots as the start
 * count plus the shop level, and swaps child objects while the pariah flag is set. In Menu mode a
 * stick-driven menu selects slots and a trailing upgrade entry; otherwise each slot's own input
 * listener is active. Buying through the menu blocks input until an OnItemTook event clears it. An
 * upgrade with resupply fades out, rerolls the stock, moves loose weapons to backup points and
 * fades back in. Bought state and dropped weapon info are saved per slot and reapplied on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Articy.Unity.Constants;
using DefaultNamespace.General;
using Magic;
using Magic.Actions;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using MagicUI.Modules;
using Rewired;
using Sirenix.Serialization;
using UnityEngine;
using Random = System.Random;
using Button = Magic.Helpers.Button;

public class DAInGameShop : BasicObjectSpawner, IOnEnable, IOnDisable
{
    /// <summary>
    /// Read against the first player's controller in CheckForPariah; any change of value calls
    /// CheckForPariah through OnEnableBehavior's subscription.
    /// </summary>
    public HandleBool isPariahHandle = new HandleBool(false, "IsPariah", typeof(DAInGameShop));

    public enum EShopType
    {
        PlayerMove,
        Menu
    }

    /// <summary>
    /// Holds one entry per shop slot, in slot order; the save and load hooks pass on to every
    /// entry's non-null weapon info.
    /// </summary>
    [System.Serializable]
    public class DAInGameShopSavedData : SaveIdentifierHolder.GPESaveData
    {
        [System.Serializable]
        public class ShopItemData
        {
            public bool isBuyed;
            public bool hasDropWeapon;
            public PlayerMeleeFightComponent.WeaponInfo onGroundWeaponInfo;
        }

        public List<ShopItemData> shopItemsStatus = new List<ShopItemData>();

        public override void OnBeforeSave()
        {
            base.OnBeforeSave();
            for (int i = 0; i < shopItemsStatus.Count; i++)
            {
                if (shopItemsStatus[i] != null && shopItemsStatus[i].onGroundWeaponInfo != null)
                {
                    shopItemsStatus[i].onGroundWeaponInfo.OnBeforeSave();
                }
            }
        }

        public override void OnAfterLoad()
        {
            base.OnAfterLoad();
            for (int i = 0; i < shopItemsStatus.Count; i++)
            {
                if (shopItemsStatus[i] != null && shopItemsStatus[i].onGroundWeaponInfo != null)
                {
                    shopItemsStatus[i].onGroundWeaponInfo.OnAfterLoad();
                }
            }
        }
    }

    public EShopType type;
    public DAInGameShopData shopData;

    public List<InGameShopItemTrigger> shopSlotsObjects;
    public GameObject shopSlotsfolder;

    public GameObject[] ChildObject;
    public GameObject isPariahObject;

    /// <summary>
    /// Points that CheckWeaponBackup places loose weapon collectibles at, one collectible per
    /// point; collectibles beyond the array length are not moved.
    /// </summary>
    public Transform[] weaponBackupSlot;

    public DAShopUpgrade shopUpgrade;
    public bool resupplyShopOnUpgrade;

    /// <summary>
    /// Reused across FillSavableData calls and replaced by ApplySavableData with the loaded object.
    /// </summary>
    private DAInGameShopSavedData shopLoadedData;

    /// <summary>
    /// Seconds of unscaled time between two stick steps in the menu, the minimum absolute axis
    /// value that counts as a step, and the horizontal spacing between slot parents in Menu mode.
    /// </summary>
    public float entryTimeBetweenMove = 0.1f;
    public float moveSensibility = 0.5f;
    public float itemOffset = 2.5f;

    public InputListener menuEnterListener;
    public LockCameraActivable influenceTarget;
    public GameObject menuUI;

    /// <summary>
    /// Visible slot count, e.g. avaibleSlotsOnStart 2 at shop level 1 gives 3; in the menu any
    /// selection index at or above this value means the upgrade entry.
    /// </summary>
    private int CurrentNbSlots => shopData.avaibleSlotsOnStart + CurrentShopLevel;

    /// <summary>
    /// One spawned list per entry of shopData.shopSlots, in the same order, used for discount
    /// handling.
    /// </summary>
    private List<List<ObjectAndWeight>> currentChosenItems = new List<List<ObjectAndWeight>>();

    private float moveTimer;
    private bool disableInput;
    private PauseMenu pauseMenu;

    private int CurrentShopLevel => DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel;
    public bool UpgradeInProgress { get; private set; } = false;
    public bool IsMenuOpen { get; private set; }
    public int CurrentSelectedSlot { get; private set; }
    /// <summary>
    /// Looked up lazily and looked up again on each access while the module is still null.
    /// </summary>
    private PauseMenu MyPauseMenu
    {
        get
        {
            if (pauseMenu == null)
            {
                pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
            }

            return pauseMenu;
        }
    }

    /// <summary>
    /// Fills the slot list in hierarchy order; slot i here is paired with shopData.shopSlots[i]
    /// during generation and with save entry i.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        controller.GetComponentsInChildren<InGameShopItemTrigger>(shopSlotsObjects);
    }

    /// <summary>
    /// Stock generation needs the first player, so it is deferred to a coroutine.
    /// </summary>
    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        StartCoroutine(WaitForPlayerToSpawn());
    }

    /// <summary>
    /// Each slot is cast to DAShopItemTrigger to subscribe, so every slot must be that type;
    /// OnDisableBehavior removes the same handlers.
    /// </summary>
    public void OnEnableBehavior()
    {
        isPariahHandle.OnValueChanged += CheckForPariah;
        PlayerSpawner.ToDoOnFirstPlayerSpawn += OnPlayerSpawn;

        if (menuEnterListener)
        {
            menuEnterListener.toRunOnPress += OnOpenMenu;
        }

        for (int i = 0; i < shopSlotsObjects.Count; i++)
        {
            (shopSlotsObjects[i] as DAShopItemTrigger).OnItemTook += OnItemTook;
        }

        if (shopUpgrade)
        {
            shopUpgrade.OnItemTook += OnItemTook;
        }
    }

    /// <summary>
    /// Polls once per frame until a player exists.
    /// </summary>
    IEnumerator WaitForPlayerToSpawn()
    {
        while (PlayerSpawner.GetFirstPlayer() == null)
        {
            yield return null;
        }

        InitShop();
    }

    public void OnDisableBehavior()
    {
        isPariahHandle.OnValueChanged -= CheckForPariah;
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= OnPlayerSpawn;

        if (menuEnterListener)
        {
            menuEnterListener.toRunOnPress -= OnOpenMenu;
        }

        for (int i = 0; i < shopSlotsObjects.Count; i++)
        {
            (shopSlotsObjects[i] as DAShopItemTrigger).OnItemTook -= OnItemTook;
        }

        if (shopUpgrade)
        {
            shopUpgrade.OnItemTook -= OnItemTook;
        }
    }

    /// <summary>
    /// Generation runs before display so each slot has its item when shown; pariah state is checked
    /// only once a player exists, and the menu entry listener is enabled only for Menu shops.
    /// </summary>
    protected virtual void InitShop()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        GenerateAndAssignItemsToSlots(CurrentShopLevel);
        DisplayPossiblesSlots();
        if (PlayerSpawner.GetFirstPlayer())
        {
            CheckForPariah(true);
        }

        menuEnterListener?.gameObject.SetActive(type == EShopType.Menu);
    }

    public void Update()
    {
        if (IsMenuOpen)
        {
            UpdateMenu();
        }
    }


    /// <summary>
    /// UpgradeInProgress blocks UpdateMenu; with resupply it stays set until OnFadeInDone,
    /// otherwise it is cleared at the end of this method.
    /// </summary>
    public void OnShopUpgrade(DAShopUpgrade dAShopUpgrade)
    {
        UpgradeInProgress = true;
        shopUpgrade = dAShopUpgrade;
        if (resupplyShopOnUpgrade)
        {
            shopUpgrade.inputListerner.gameObject.SetActive(false);
            PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("Wait", null, false);
            FadeTransitionManager.singleton.DoFadeOut(0, OnFadeOutDone);
        }

        try
        {
            // Upgrade actions run inside a try so an exception is logged and the flag reset below
            // still happens.
            for (int i = 0; i < shopData.toDoOnBuyItemUpgradeShop.Length; i++)
            {
                if (shopData.toDoOnBuyItemUpgradeShop[i])
                {
                    shopData.toDoOnBuyItemUpgradeShop[i].Action(this);
                }
            }
        }
        catch (Exception exception)
        {
            MagicDebug.DebugLogException(exception);
        }

        if (!resupplyShopOnUpgrade)
        {
            UpgradeInProgress = false;
        }
    }

    /// <summary>
    /// Each slot takes the list for the shop level, capped at its last list: 3 lists at level 5 use
    /// index 2. The draw is seeded from GetRandomIndex, so the same level seed, slot and shop level
    /// roll the same item. Weapons also get a drop level and are reported to the run modeler, and
    /// all asset dependencies are loaded in one batch after discounts are set.
    /// </summary>
    public virtual void GenerateAndAssignItemsToSlots(int shoplevel)
    {
        currentChosenItems.Clear();
        List<MagicAsset> magicAssetsToLoad = new List<MagicAsset>();
        for (int i = 0; i < shopData.shopSlots.Count; i++)
        {
            RandomList itemPossibleAtPos =
                shopData.shopSlots[i].itemsDependingOnShopLevel[
                    Mathf.Min(shopData.shopSlots[i].itemsDependingOnShopLevel.Count - 1, shoplevel)];

            List<ObjectAndWeight> spawned = null;

            itemPossibleAtPos.RefreshRandomList();
            // When every weight has dropped to zero, the weapon odds modeler is cleared and the
            // list refreshed once more before drawing.
            if (itemPossibleAtPos.allAssets.CurrentTotalWeight == 0)
            {
                SingletonNoEdit<RunModelerManager>.singleton.weaponOddsModeler.ClearAndUnregister();
                itemPossibleAtPos.RefreshRandomList();
            }

            // The weapon level below is drawn from a generator with this same seed.
            itemPossibleAtPos.GetAssetToSpawn(GetCurrentRandom(GetRandomIndex(i, shoplevel)), out spawned, false);
            currentChosenItems.Add(spawned);
            if (spawned.Count > 0)
            {
                var item = shopSlotsObjects[i] as DAShopItemTrigger;
                item?.ResetIsBought();

                // The item is cast to BuyableItemAndWeight without a check, so every spawned entry
                // is expected to be that type.
                if ((spawned[0] as BuyableItemAndWeight).item is DAWeaponBuyableItem buyableItem)
                {
                    (shopSlotsObjects[i] as DAShopItemTrigger).WeaponLevel = SingletonNoEdit<LootManager>.singleton.GetLevelOfDroppedWeapon(GetRandomIndex(i,shoplevel), controller);
                    SingletonNoEdit<RunModelerManager>.singleton.OnWeaponDropped(buyableItem.weaponFlag);
                }

                if (spawned[0] is BuyableItemAndWeight buyableItemAndWeight)
                {
                    magicAssetsToLoad.AddRange(buyableItemAndWeight.item.MagicAssetsDependencies);
                }

                shopSlotsObjects[i].AssociatedBuyableItem = (spawned[0] as BuyableItemAndWeight).item;
            }
        }

        SetDiscountIfNeeded(ref currentChosenItems, shoplevel);
        SingletonNoEdit<ResourceLoader>.singleton.LoadMany(magicAssetsToLoad);
    }

    /// <summary>
    /// Every chosen item's discount is cleared first, so a discount never survives a reroll. The
    /// roll reuses slot 0's seed, making the outcome repeatable for a level. With a promo chance of
    /// 25, Next(100) passes for 0 to 24, i.e. 25 percent, and then one visible slot index below
    /// CurrentNbSlots is picked.
    /// </summary>
    public void SetDiscountIfNeeded(ref List<List<ObjectAndWeight>> chosenItems, int shoplevel)
    {
        foreach (List<ObjectAndWeight> objectAndWeightsList in chosenItems)
        {
            if (objectAndWeightsList.Count == 0)
            {
                continue;
            }

            var item = (DABuyableItem)(objectAndWeightsList[0] as BuyableItemAndWeight).item;
            if (item)
            {
                item.isDiscount = false;
            }
        }

        if (SingletonMagic<PermanentUpgradesManager>.singleton.ShopDiscount && shopData.canHaveDiscounts)
        {
            Random rand = GetCurrentRandom(GetRandomIndex(0, shoplevel));

            if (rand.Next(100) < SingletonMagic<PermanentUpgradesManager>.singleton.upgradeList.shopPromoChance)
            {
                int itemIndex = rand.Next(CurrentNbSlots);
                var item = (shopSlotsObjects[itemIndex] as DAShopItemTrigger).AssociatedBuyableItem as DABuyableItem;

                if (item)
                {
                    item.isDiscount = true;
                }
            }
        }

        // Refreshes every slot, hidden ones included, so labels match the flags set above.
        foreach (InGameShopItemTrigger shopSlotsObject in shopSlotsObjects)
        {
            ((DAShopItemTrigger)shopSlotsObject).UpdateDiscount();
        }
    }

    /// <summary>
    /// With 5 slot objects and CurrentNbSlots 3, slots 0 to 2 are shown and 3 and 4 hidden.
    /// </summary>
    public void DisplayPossiblesSlots()
    {
        for (int i = 0; i < shopSlotsObjects.Count; i++)
        {
            shopSlotsObjects[i].gameObject.SetActive(i < CurrentNbSlots);
        }

        for (int i = 0; i < shopSlotsObjects.Count; i++)
        {
            shopSlotsObjects[i].inputListerner.gameObject.SetActive(!(type == EShopType.Menu));
        }

        if (shopUpgrade)
        {
            shopUpgrade.inputListerner.gameObject.SetActive(!(type == EShopType.Menu));
        }

        if (type == EShopType.Menu)
        {
            RecomputeObjectSlotPosition();
        }
    }

    /// <summary>
    /// Seed offset: e.g. ID 100, slot 2, shop level 1 and level index 3 give 100 + 2 + 1 + 30 =
    /// 133.
    /// </summary>
    protected virtual int GetRandomIndex(int itemID, int shopLevel)
    {
        int actualLevelID = DALevelManager.Instance.GetCurrentLevelIndex();
        return ID + itemID + shopLevel + (10 * actualLevelID);
    }

    /// <summary>
    /// Seed is the current level seed plus the offset, or just the offset when no LevelManager
    /// exists.
    /// </summary>
    protected override Random GetCurrentRandom(int localID)
    {
        return new Random((SingletonMagic<LevelManager>.singleton ? SingletonMagic<LevelManager>.singleton.GetCurrentLevelSeed() : 0) + localID);
    }

    /// <summary>
    /// Runs while the screen is black: the stock is rerolled at the new level, weapons are moved to
    /// backup points, and in Menu mode selection jumps to the upgrade entry at index
    /// CurrentNbSlots.
    /// </summary>
    void OnFadeOutDone()
    {
        GenerateAndAssignItemsToSlots(CurrentShopLevel);
        DisplayPossiblesSlots();
        CheckWeaponBackup();
        if (type == EShopType.Menu)
        {
            ChangeSlotSelection(CurrentNbSlots, false);
        }

        FadeTransitionManager.singleton.DoFadeIn(0, OnFadeInDone);
    }

    /// <summary>
    /// Gives control back and clears UpgradeInProgress, ending the block set in OnShopUpgrade.
    /// </summary>
    void OnFadeInDone()
    {
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("NormalMovement", null, false);
        if (type != EShopType.Menu)
        {
            shopUpgrade?.inputListerner.gameObject.SetActive(true);
        }

        UpgradeInProgress = false;
    }

    /// <summary>
    /// Walks every registered controller; each one with a weapon collectible behaviour is placed
    /// one unit above the next backup point.
    /// </summary>
    void CheckWeaponBackup()
    {
        int index = 0;

        MagicCustomController controller = null;
        int lastPos = 0;
        int version = 0;

        while (MagicCustomController.allControllers.GetNext(ref lastPos, ref version, ref controller))
        {
            WeaponCollectibleBehavior weaponCollectible = null;
            if (controller.TryGetSpecificBehavior(ref weaponCollectible))
            {
                if (index < weaponBackupSlot.Length)
                {
                    controller.transform.position = weaponBackupSlot[index].position + Vector3.up;
                    index++;
                }
            }
        }
    }
    
    /// <summary>
    /// Returns null when spawner status is not saved; otherwise it builds a fresh list each call,
    /// one entry per slot.
    /// </summary>
    public override SaveIdentifierHolder.GPESaveData FillSavableData()
    {
        if (!saveSpawnerStatus)
        {
            return null;
        }

        if (shopLoadedData == null)
        {
            shopLoadedData = new DAInGameShopSavedData();
        }
        
        shopLoadedData.shopItemsStatus = new List<DAInGameShopSavedData.ShopItemData>();

        for (int i = 0; i < shopSlotsObjects.Count; i++)
        {
            DAInGameShopSavedData.ShopItemData newData = new DAInGameShopSavedData.ShopItemData();
            newData.isBuyed = shopSlotsObjects[i].IsBuyed;
            if (shopSlotsObjects[i].AssociatedBuyableItem is DAWeaponBuyableItem buyableItem)
            {
                // Weapon info is kept only while the bought weapon still has an object on the
                // ground.
                newData.onGroundWeaponInfo = buyableItem.WeaponDropOnGround ? buyableItem.WeaponDropOnGround.WeaponToGiveInfo : null;
            }


            shopLoadedData.shopItemsStatus.Add(newData);
        }

        return shopLoadedData;
    }
    
    void OnPlayerSpawn(UserControllableSimple obj)
    {
        CheckForPariah(true);
    }

    /// <summary>
    /// The passed value is not read; the flag is read from the first player's controller, and with
    /// no player the normal child objects are shown and the pariah object hidden.
    /// </summary>
    public void CheckForPariah(bool newValue)
    {
        if ((PlayerSpawner.GetFirstPlayer() != null) && isPariahHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller))
        {
            for (int i = 0; i < ChildObject.Length; i++)
            {
                if (ChildObject[i].activeInHierarchy)
                {
                    ChildObject[i].SetActive(false);
                }
            }
            if (isPariahObject && !isPariahObject.activeInHierarchy)
            {
                isPariahObject.SetActive(true);
            }
        }
        else
        {
            if (isPariahObject && isPariahObject.activeInHierarchy)
            {
                isPariahObject.SetActive(false); 
            }
            for (int i = 0; i < ChildObject.Length; i++)
            {
                if (!ChildObject[i].activeInHierarchy)
                {
                    ChildObject[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Data of any other type is ignored; only bought entries whose index has a matching slot are
    /// restored.
    /// </summary>
    public override void ApplySavableData(SaveIdentifierHolder.GPESaveData data)
    {
        if (!saveSpawnerStatus)
        {
            return;
        }

        if (!(data is DAInGameShopSavedData))
        {
            return;
        }

        shopLoadedData = data as DAInGameShopSavedData;

        for (int i = 0; i < shopLoadedData.shopItemsStatus.Count; i++)
        {
            // The index check skips entries beyond the current slot count.
            if (shopLoadedData.shopItemsStatus[i].isBuyed && i < shopSlotsObjects.Count)
            {
                shopSlotsObjects[i].SetItemHasBuyed();
                if (shopSlotsObjects[i].AssociatedBuyableItem is DAWeaponBuyableItem buyableItem)
                {
                    if (shopLoadedData.shopItemsStatus[i].onGroundWeaponInfo != null)
                    {
                        buyableItem.SpawnWeaponGPEOnGround(shopLoadedData.shopItemsStatus[i].onGroundWeaponInfo, shopSlotsObjects[i].transform.position);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Ignored while the game is paused; input is handed from the pause menu to the shop menu.
    /// </summary>
    void OnOpenMenu(UserControllableSimple obj)
    {
        if (MyPauseMenu.IsPaused)
        {
            return;
        }

        IsMenuOpen = true;
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("Wait", null, false);
        influenceTarget.Activate();
        // Forced so the current slot is highlighted even when the index is unchanged.
        ChangeSlotSelection(CurrentSelectedSlot, true);
        DAPauseManager.singleton.EnableMenuInputRule(true);
        MyPauseMenu.DisableInput = true;
        menuEnterListener.gameObject.SetActive(false);
        menuUI.SetActive(true);
    }

    /// <summary>
    /// Removes the highlight from the selected entry, the upgrade when the index is at or above
    /// CurrentNbSlots, then undoes each step of OnOpenMenu.
    /// </summary>
    void OnCloseMenu()
    {
        if (CurrentSelectedSlot >= CurrentNbSlots)
        {
            shopUpgrade?.SelectItem(false);
        }
        else
        {
            (shopSlotsObjects[CurrentSelectedSlot] as DABasicShopItemTrigger)?.SelectItem(false);
        }

        IsMenuOpen = false;
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("NormalMovement", null, false);
        influenceTarget.Deactivate();
        DAPauseManager.singleton.EnableMenuInputRule(false);
        MyPauseMenu.DisableInput = false;
        menuEnterListener.gameObject.SetActive(true);
        menuUI.SetActive(false);
    }

    /// <summary>
    /// Validate and cancel end the frame's handling before any movement.
    /// </summary>
    void UpdateMenu()
    {
        if (UpgradeInProgress || disableInput)
        {
            return;
        }

        if (ReInput.players.GetPlayer(0).GetButtonDown((int)ButtonAction.UI_ADVANCE))
        {
            OnMenuValidateButtonPress();
            return;
        }

        if (ReInput.players.GetPlayer(0).GetButtonDown((int)ButtonAction.UI_CANCEL))
        {
            OnMenuCancelButtonPress();
            return;
        }

        // Holding the stick steps once per entryTimeBetweenMove, e.g. every 0.1 s; unscaled time
        // keeps the timer running when time scale is zero.
        if (moveTimer <= 0)
        {
            float axis = ReInput.players.Players[0].GetAxis((int)ButtonAction.SHOP_NAVIGATION_AXIS);
            if (Mathf.Abs(axis)> moveSensibility)
            {
                SelectNextPreviousSlot(axis > 0, true);
                moveTimer = entryTimeBetweenMove;
            }
        }
        else
        {
            // Counts down with unscaled time.
            moveTimer -= Time.unscaledDeltaTime;
        }
       
    }


    /// <summary>
    /// next means a forward search, so the reverse flag passed on is its negation.
    /// </summary>
    private void SelectNextPreviousSlot(bool next, bool includeShopUpgrade, bool loop = true)
    {
        int newIndex = GetFirstNonBuyedIndexFromCurrent(!next, includeShopUpgrade, loop);
        ChangeSlotSelection(newIndex);
    }

    /// <summary>
    /// First scans from the current index in the given direction for an active, unbought slot other
    /// than the current one; if none, returns the upgrade index unless it is already selected; then
    /// either wraps and scans from the far end, or scans the opposite way from the current index.
    /// Example with 3 slots, slot 2 selected, forward: nothing after 2, so 3 (upgrade) is returned;
    /// pressing again from 3 finds nothing, skips the upgrade, wraps and returns 0 if unbought.
    /// </summary>
    int GetFirstNonBuyedIndexFromCurrent(bool reverse, bool includeShopUpgrade, bool loop = true)
    {
        int iterator = CurrentSelectedSlot;

        while (reverse ? iterator >= 0 : iterator < shopSlotsObjects.Count)
        {
            if (iterator != CurrentSelectedSlot && !shopSlotsObjects[iterator].IsBuyed &&
                shopSlotsObjects[iterator].isActiveAndEnabled)
            {
                return iterator;
            }

            iterator += reverse ? -1 : 1;
        }

        // The upgrade entry sits after the last visible slot in navigation order.
        if (includeShopUpgrade)
        {
            if (CurrentSelectedSlot != CurrentNbSlots && shopUpgrade)
            {
                return CurrentNbSlots;
            }
        }

        // Wrapping scan starts at the opposite end of the list.
        if (loop)
        {
            int newIterator = reverse ? shopSlotsObjects.Count - 1 : 0;
            while (reverse ? newIterator >= 0 : newIterator < shopSlotsObjects.Count)
            {
                if (!shopSlotsObjects[newIterator].IsBuyed && shopSlotsObjects[newIterator].isActiveAndEnabled)
                {
                    return newIterator;
                }

                newIterator += reverse ? -1 : 1;
            }
        }
        else
        {
            int newIterator = CurrentSelectedSlot;
            while (reverse ? newIterator < shopSlotsObjects.Count : newIterator >= 0)
            {
                if (newIterator != CurrentSelectedSlot && !shopSlotsObjects[newIterator].IsBuyed &&
                    shopSlotsObjects[newIterator].isActiveAndEnabled)
                {
                    return newIterator;
                }

                newIterator += reverse ? 1 : -1;
            }
        }

        // Fallback when no slot qualifies; with no upgrade entry the selection stays where it is.
        if (includeShopUpgrade && shopUpgrade)
        {
            return CurrentNbSlots;
        }

        return CurrentSelectedSlot;
    }
    
    /// <summary>
    /// Input stays blocked until OnItemTook clears it. After a successful buy the selection moves
    /// to an earlier unbought slot, else a later one, without wrapping or the upgrade entry, and
    /// the shop's buy actions run.
    /// </summary>
    private void OnMenuValidateButtonPress()
    {
        if (CurrentSelectedSlot >= CurrentNbSlots)
        {
            if (shopUpgrade)
            {
                disableInput = true;
                shopUpgrade?.TryToBuyItem();
            }
        }
        else
        {
            var buyButton = shopSlotsObjects[CurrentSelectedSlot] as DABasicShopItemTrigger;
            if (buyButton != null)
            {
                disableInput = true;
                buyButton.TryToBuyItem();

                if (buyButton.IsBuyed)
                {
                    SelectNextPreviousSlot(false, false, false);
                    
                    shopData.toDoOnBuyItem.Execute(this);
                }
            }
        }
    }

    /// <summary>
    /// Clears the input block set on validate; for a purchase made in an external menu the shop
    /// menu's input rule and the pause menu block are restored, and a taken item triggers a new
    /// weapon placement.
    /// </summary>
    void OnItemTook(bool taken, bool fromExternalMenu)
    {
        disableInput = false;
        if (fromExternalMenu)
        {
            DAPauseManager.singleton.EnableMenuInputRule(true);
            MyPauseMenu.DisableInput = true;

            if (taken)
            {
                CheckWeaponBackup();
            }
        }
    }

    void OnMenuCancelButtonPress()
    {
        OnCloseMenu();
    }

    /// <summary>
    /// Without force an unchanged index does nothing; indices at or above CurrentNbSlots address
    /// the upgrade entry rather than a slot.
    /// </summary>
    void ChangeSlotSelection(int newSlot, bool force = false)
    {
        if (!force && newSlot == CurrentSelectedSlot)
        {
            return;
        }
        
        if (CurrentSelectedSlot >= CurrentNbSlots)
        {
            shopUpgrade?.SelectItem(false);
        }
        else
        {
            (shopSlotsObjects[CurrentSelectedSlot] as DABasicShopItemTrigger)?.SelectItem(false);
        }

        CurrentSelectedSlot = newSlot;
        // Any index past the visible slots selects the upgrade entry.
        if (newSlot >= CurrentNbSlots)
        {
            shopUpgrade?.SelectItem(true);
        }
        else
        {
            (shopSlotsObjects[newSlot] as DABasicShopItemTrigger)?.SelectItem(true);
        }
    }

    /// <summary>
    /// Centres the visible slots around zero: 3 slots with itemOffset 2.5 start at -2.5 and land at
    /// -2.5, 0 and 2.5, hidden slots continuing to the right; only the parent's x changes.
    /// </summary>
    void RecomputeObjectSlotPosition()
    {
        float offset = -((CurrentNbSlots - 1f) * itemOffset / 2f);
        for (int i = 0; i < shopSlotsObjects.Count; i++)
        {
            shopSlotsObjects[i].transform.parent.localPosition = new Vector3(offset, shopSlotsObjects[i].transform.parent.localPosition.y, shopSlotsObjects[i].transform.parent.localPosition.z);
            offset += itemOffset;
        }
    }
}
