/*
 * A weapon chest: when its health manager's death manager reports death it opens, shows the weapon
 * and, with the player near, a comparison UI. Pressing the input gives the weapon: if both
 * additional slots are full it hands off to a swap menu whose OnSwapWeapon event later calls
 * WeaponTook; otherwise it changes the weapon directly and calls WeaponTook itself. WeaponTook
 * unlocks flags, runs the data actions and drops the replaced or refused weapon as a ground
 * collectible. The weapon is a flag forced by the run modeler when the random pool's categories
 * allow it, else the first manual or first random flag. Saving records whether the chest was used
 * and any ground weapon still lying there, and ApplySavableData rebuilds that state.
 */
using System.Collections.Generic;
using UnityEngine;
using Magic;
using Magic.UI;
using Magic.SavingSystem;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Helpers;

public class UnlockComboTrigger : UnlockFlagTrigger, ILevelSaved
{
    /// <summary>
    /// Per-chest save entry; the before-save and after-load hooks pass through to the nested weapon
    /// info.
    /// </summary>
    [System.Serializable]
    public class UnlockComboSavedData : SaveIdentifierHolder.GPESaveData
    {
        public bool isBroken;
        public int weaponLevel;
        public bool spawnPreviousWeaponOnGround; //Purposly not saved in the weapon info because i want the reset of the is dropped flag
        public PlayerMeleeFightComponent.WeaponInfo onGroundWeaponInfo;

        public override void OnBeforeSave()
        {
            base.OnBeforeSave();
            // Null when no weapon lay on the ground at save time, see FillSavableData.
            if (onGroundWeaponInfo != null)
            {
                onGroundWeaponInfo.OnBeforeSave();
            }
        }

        public override void OnAfterLoad()
        {
            base.OnAfterLoad();
            if (onGroundWeaponInfo != null)
            {
                onGroundWeaponInfo.OnAfterLoad();
            }
        }
    }

    /// <summary>
    /// Scratch list for FillRandomListFlagCategories, emptied after each use.
    /// </summary>
    private List<ScriptableObject> allPossiblesFlagsBuffer = new();
    /// <summary>
    /// Categories of every flag in the random loot pool; empty for manual selection, which also
    /// turns off forced flags in CheckForcedFlag.
    /// </summary>
    private HashSet<string> randomListFlagsCategories = new();

    public UnlockComboTriggerData data;
    public WeaponVisualBehavior weaponVisual;
    public float weaponsIconSwitchDelay = .5f;
    
    [Header("Optional")]
    public GameObject itemTrigger;

    public GameObject damageReceiver;
    public Animator[] animatorToActivate;
    public ClassicHealthManager health;
    public InputListener listerner;
    public WeaponComparisonUI weaponComparisonUI;

    /// <summary>
    /// Set on the first press and saved as isBroken; blocks every later press.
    /// </summary>
    private bool activated;
    /// <summary>
    /// True once the chest has broken; approaching shows the comparison UI only then.
    /// </summary>
    private bool isOpened;
    private bool isNear;

    public PlayerMeleeFightComponent.WeaponInfo PreviousWeapon { get; private set; }
    /// <summary>
    /// Created only on the swap menu path; while null the weapon is given at weaponlevel with zero
    /// spent currency.
    /// </summary>
    public PlayerMeleeFightComponent.WeaponInfo WeaponToUnlockInfo { get; private set; }
    private UnlockComboSavedData loadedData;

    /// <summary>
    /// The collectible dropped by this chest while it lies untaken; OnGroundWeaponPicked clears it.
    /// </summary>
    private WeaponCollectibleBehavior gpeSpawnOnGround;

    private MagicCustomController userController;
    private SwapWeaponMenuUI swapWeaponMenu;
    
    
    public MagicAsset groundGPE;
    public Transform groundGPESpawnParent;

    /// <summary>
    /// Fixed once in Awake from the loot manager, keyed by this chest's ID.
    /// </summary>
    private int weaponlevel;
    /// <summary>
    /// Once set by CheckForcedFlag it wins over every other source in GetCurrentFlag.
    /// </summary>
    private Flag forcedFlag;

    /// <summary>
    /// Gathers the pooled assets each flag may need, without duplicates; forcedFlag is set only
    /// when the chest opens, so before that only the listed flags count.
    /// </summary>
    public override List<MagicAsset> GetDynamicReferences() {
        List<MagicAsset> refs = new List<MagicAsset>();
        for(int i = 0; i < flags.Count; i++)
            if (flags[i] != null)
                refs.AddRangeUniqueList<List<MagicAsset>,MagicAsset>(FlagToPooledList.Instance.GetData(flags[i]));
        if(forcedFlag != null)  
            refs.AddRangeUniqueList<List<MagicAsset>,MagicAsset>(FlagToPooledList.Instance.GetData(forcedFlag));
        return refs;
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable, so re-enabling does not add
    /// handlers twice.
    /// </summary>
    public void OnEnable() {
        isNear = false;
        health.deathManager.OnDeath += OpenChest;
        listerner.toRunOnPress += UnlockCombo;
        listerner.toRunOnPlayerNear += Near;
        listerner.toRunOnPlayerLeave += Leave;
    }

    public void OnDisable() {
        isNear = false;
        health.deathManager.OnDeath -= OpenChest;
        listerner.toRunOnPress -= UnlockCombo;
        listerner.toRunOnPlayerNear -= Near;
        listerner.toRunOnPlayerLeave -= Leave;
    }

    /// <summary>
    /// The item trigger starts hidden and is shown after the open animation.
    /// </summary>
    public override void Awake() {
        base.Awake();
        itemTrigger.SetActive(false);
        isOpened = false;
        weaponlevel = SingletonNoEdit<LootManager>.singleton.GetLevelOfDroppedWeapon(ID, controller);
        FillRandomListFlagCategories();
    }
    
    #region Events

    private void OpenChest(DeathManager deathManager) {
        // Runs first so every GetCurrentFlag call below, for the icon, the odds removal and the
        // drop reports, already returns the forced flag.
        CheckForcedFlag();
        
        isOpened = true;
        
        // Freezing the random flag keeps the weapon it holds fixed once the chest is open.
        if(randomFlag)
            randomFlag.FreezeUpdate = true;
        
        UpdateWeaponIcon();
        
        SingletonNoEdit<ContractorManager>.singleton.RemoveTemporaryWeaponOdds(GetCurrentFlag());
        
        
        // One delayed item-trigger activation is scheduled per animator, each after half a second;
        // with no animators the item trigger stays hidden.
        for (int i = 0; i < animatorToActivate.Length; i++) {
            animatorToActivate[i].SetTrigger("Open");
            Magic.Helpers.MagicUtility.RunAfter(() => itemTrigger.SetActive(true),.5f);
        }
        
        damageReceiver.SetActive(false);
        data.toDoOnBreak?.Execute(this);
        // Near fires on arrival, so a player already standing by when the chest breaks is shown
        // the UI here.
        if (isNear) {
            DisplayUI(true);
        }
        
        // Records the weapon as dropped but not taken; WeaponTook removes it again once the player
        // equips it.
        DAWeaponAccessibilityBehaviour acc = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<DAWeaponAccessibilityBehaviour>(out acc);
        acc?.AddWeaponDropButNotTooked(GetCurrentFlag());
        SingletonNoEdit<RunModelerManager>.singleton.OnWeaponDropped(GetCurrentFlag());
    }

    private void UpdateWeaponIcon() {
        weaponVisual?.DisplayForWeapon(GetCurrentFlag());
    }
    
    private void Near(UserControllableSimple obj) {
        isNear = true;
        if (isOpened) {
            DisplayUI(true);
        }
    }

    private void UnlockCombo(UserControllableSimple user) {
        // activated is set before any check, so a press that stops at a missing fight component or
        // opens the swap menu still blocks later presses.
        if (activated)
            return;
        activated = true;
        userController = user.controller;
        if (userController) {
            
            if (!PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out var fightComp)) {
                MagicDebug.DebugLogError("No fight component found.");
                return;
            }

            // Both additional slots taken: the choice moves to the swap menu, and WeaponTook runs
            // later from its OnSwapWeapon event instead of here.
            if (fightComp.CurrentAdditional1WeaponFlag != null && fightComp.CurrentAdditional2WeaponFlag != null) {
                swapWeaponMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("SwapWeaponMenu") as SwapWeaponMenuUI;
                if (WeaponToUnlockInfo == null) {
                    WeaponToUnlockInfo = new PlayerMeleeFightComponent.WeaponInfo();
                }
                WeaponToUnlockInfo.weaponFlag = GetCurrentFlag();
                WeaponToUnlockInfo.level = weaponlevel;
                swapWeaponMenu.Setup(fightComp, WeaponToUnlockInfo);
                swapWeaponMenu.DisplayUI(false);
                swapWeaponMenu.OnSwapWeapon += WeaponTook;
                return;
            }
            
            // Read before ChangeWeapon, while the slot still holds the weapon being replaced.
            var oldFlag = GetOldFlag(fightComp);
            
            bool isWeaponChanged = false;
            
            if (randomFlag != null) {
                // FreezeUpdate is forced on during the change and then set back to its earlier
                // value.
                bool oldFreeze = randomFlag.FreezeUpdate;
                randomFlag.FreezeUpdate = true;
                isWeaponChanged = fightComp.ChangeWeapon(GetCurrentFlag(),  WeaponToUnlockInfo != null? WeaponToUnlockInfo.level:weaponlevel, WeaponToUnlockInfo != null? WeaponToUnlockInfo.spentCurrency:0,  true, -1, false, false);
                randomFlag.FreezeUpdate = oldFreeze;
            }
            else {
                isWeaponChanged = fightComp.ChangeWeapon(GetCurrentFlag(),  WeaponToUnlockInfo != null? WeaponToUnlockInfo.level:weaponlevel, WeaponToUnlockInfo != null? WeaponToUnlockInfo.spentCurrency:0,  true, -1, false, false);
            }
            
            // The direct path has no trash option, so isWeaponTrashed is passed as false.
            WeaponTook(isWeaponChanged, false, oldFlag);
        }
    }

    private void WeaponTook(bool isWeaponChanged,bool isWeaponTrashed,PlayerMeleeFightComponent.WeaponInfo previousFlag ) {
        if (isWeaponChanged) {
            UnlockFlags(userController);
        }
        
        itemTrigger.SetActive(false);
        PreviousWeapon = previousFlag;
        GameAction[] toExecute = data.toDoOnClose;
        if (previousFlag != null && previousFlag.weaponFlag!= null) {
            toExecute = data.toDoOnSwitch;
            
            PlayerMeleeFightComponent.WeaponInfo infoGPE;
            if (isWeaponChanged) {
                infoGPE = previousFlag;
            }
            else {
                if (WeaponToUnlockInfo == null) {
                    infoGPE = new();
                    infoGPE.weaponFlag = GetCurrentFlag();
                }
                else {
                    infoGPE = WeaponToUnlockInfo;
                }
            }

            SpawnWeaponGPEOnGround(infoGPE);
        }

        // Mirrors the drop record made in OpenChest.
        if (isWeaponChanged) {
            DAWeaponAccessibilityBehaviour acc = null;
            PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<DAWeaponAccessibilityBehaviour>(out acc);
            acc?.RemoveWeaponDropButNotTooked(GetCurrentFlag());
            data.toDoOnChange?.Execute(this);
        }
        weaponVisual?.OnTakeItem();
        LaunchAnimTrigger("Close");
        toExecute?.Execute(this);

        if (isWeaponChanged) {
            (PlayerData.instance as DeathApPlayerData).AddEquippedWeapon(GetCurrentFlag(),0);
        }
        
        // Clears per-use state and unhooks the swap menu so a later use of that menu does not call
        // back into this chest.
        DisplayUI(false);
        userController = null;
        
        if(swapWeaponMenu != null)
        {
            swapWeaponMenu.OnSwapWeapon -= WeaponTook;
            swapWeaponMenu = null;
        }
        
    }

    #endregion Events
    #region Methods

    /// <summary>
    /// Flag in the UnlockFlagTrigger whose player got or will get unlocked
    /// </summary>
    /// 
    public Flag GetCurrentFlag() {
        // Order: forced flag, then by selection type the first manual flag or first random flag;
        // null when the chosen list is empty or the type is neither.
        if (forcedFlag != null)
            return forcedFlag;
        switch (flagSelectionType) {
            case FlagSelectionType.Manual:
                if (flags.Count <= 0)
                    return null;
                return flags[0];

            case FlagSelectionType.Random:
                if (randomFlag.RandomFlags.Count <= 0)
                    return null;
                return randomFlag.RandomFlags[0];

            default:
                return null;
        }
    }

    /// <summary>
    /// Picks the equipped weapon the offered one would replace: the normal weapon when the offered
    /// flag's category is the normal attack category, otherwise an additional weapon; null when
    /// both additional slots are empty.
    /// </summary>
    private PlayerMeleeFightComponent.WeaponInfo GetOldFlag(PlayerMeleeFightComponent fightComp) {
        if (GetCurrentFlag().GetCategory == fightComp.normalAttackCategory) {
            return new PlayerMeleeFightComponent.WeaponInfo(fightComp.CurrentNormalWeapon);
        }
        else {
            if (fightComp.CurrentAdditionalWeapon1 == null && fightComp.CurrentAdditionalWeapon2 == null)
                return null;
            if (fightComp.CurrentAdditionalWeapon1 == null) {
                return new PlayerMeleeFightComponent.WeaponInfo(fightComp.CurrentAdditionalWeapon1);
            }
            else {
                return new PlayerMeleeFightComponent.WeaponInfo(fightComp.CurrentAdditionalWeapon2);
            }
        }
    }

    private void Leave(UserControllableSimple obj) {
        isNear = false;
        if (isOpened) {
            DisplayUI(false);
        }
    }

    private void LaunchAnimTrigger(string trigger) {
        for (int i = 0; i < animatorToActivate.Length; i++) {
            animatorToActivate[i].SetTrigger(trigger);
        }
    }

    /// <summary>
    /// Compares the offered weapon, at the swap info's level and spent currency if that info exists
    /// or else at weaponlevel with zero currency, against the first player's fight component.
    /// </summary>
    private void DisplayUI(bool display) {
        if (display) {
            PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out var fightComp);
            if (weaponComparisonUI) {
                weaponComparisonUI.DisplayWeaponComparisonFor(GetCurrentFlag(), WeaponToUnlockInfo != null? WeaponToUnlockInfo.level:weaponlevel, WeaponToUnlockInfo != null? WeaponToUnlockInfo.spentCurrency:0, fightComp);
            }
        }
        else {
            weaponComparisonUI?.Hide();
        }
    }

    /// <summary>
    /// Takes an object from the pool, places it at groundGPESpawnParent and listens for its pickup;
    /// the kept reference is what FillSavableData checks.
    /// </summary>
    private void SpawnWeaponGPEOnGround(PlayerMeleeFightComponent.WeaponInfo previousWeaponInfo) {
        if (groundGPE == null) {
            MagicDebug.DebugLogError("No weapon collectible GPE associated in cairn.", this);
            return;
        }

        var item = PoolManager.Instantiate(groundGPE);
        gpeSpawnOnGround = item.Item1.GetComponentInChildren<WeaponCollectibleBehavior>();
        gpeSpawnOnGround.OnPicked += OnGroundWeaponPicked;
        gpeSpawnOnGround.SetWeaponToGiveInfo(previousWeaponInfo);
        item.Item1.transform.position = groundGPESpawnParent.position;
        item.Item1.SetActive(true);
    }

    /// <summary>
    /// The ground weapon was taken for good (a swap leaves it lying with the returned weapon); its
    /// pooled object can be handed out for another drop, so the reference is dropped.
    /// </summary>
    private void OnGroundWeaponPicked(PickableObjectBehavior picked) {
        picked.OnPicked -= OnGroundWeaponPicked;
        if (picked == gpeSpawnOnGround)
            gpeSpawnOnGround = null;
    }

    /// <summary>
    /// Runs once in Awake: walks every asset in the random loot data and keeps the categories of
    /// those that are flags.
    /// </summary>
    void FillRandomListFlagCategories()
    {
        allPossiblesFlagsBuffer.Clear();
        randomListFlagsCategories.Clear();
        if (flagSelectionType != FlagSelectionType.Random)//return if not random
            return;
        
        randomFlag.lootData.CurrentData.FillAllAssetsAsGameData(ref allPossiblesFlagsBuffer);
        foreach (var potential in allPossiblesFlagsBuffer)
        {
            if (potential is Flag f)
                randomListFlagsCategories.Add(f.GetCategory);
        }
        allPossiblesFlagsBuffer.Clear();
    }

    /// <summary>
    /// Asks the run modeler for its next forced category; only when that category is in this
    /// chest's random pool is a forced weapon taken from the scenario. Example: pool categories A
    /// and B, next forced category B sets forcedFlag; next category C leaves the chest's own flag.
    /// </summary>
    void CheckForcedFlag()
    {
        if (randomListFlagsCategories.Count == 0 || data.canBeOverrideByRunModeler == false)//return if not random, or if category has to be respected
            return;
        string nextCategory = SingletonNoEdit<RunModelerManager>.singleton.GetNextForcedWeaponCategory();
        if (randomListFlagsCategories.Contains(nextCategory))
            forcedFlag = SingletonNoEdit<RunModelerManager>.singleton.GetForcedWeaponFromScenario(true);
            
    }
    #endregion Methods

    /// <summary>
    /// Fills the health manager and input listener from the controller's children when not set.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (health == null) {
            health = controller.GetComponentInChildren<ClassicHealthManager>();
        }
        if (listerner == null) {
            listerner = controller.GetComponentInChildren<InputListener>();
        }
    }

    /// <summary>
    /// The same object is reused for each save. A ground weapon counts only while it lies untaken:
    /// taking it drops the reference.
    /// </summary>
    public SaveIdentifierHolder.GPESaveData FillSavableData() {
        if(loadedData == null){ loadedData = new UnlockComboSavedData();}
        loadedData.isBroken = activated;
        
        // activeInHierarchy also leaves out a pooled object that has been deactivated.
        bool groundWeaponPresent = gpeSpawnOnGround != null && gpeSpawnOnGround.gameObject.activeInHierarchy;
        loadedData.spawnPreviousWeaponOnGround = groundWeaponPresent;
        loadedData.onGroundWeaponInfo = groundWeaponPresent ? gpeSpawnOnGround.WeaponToGiveInfo : null;
        return loadedData;
    }

    /// <summary>
    /// Only a broken chest needs restoring: it jumps to the Close state, turns off damage and sets
    /// both flags, so neither breaking nor pressing runs again.
    /// </summary>
    public void ApplySavableData(SaveIdentifierHolder.GPESaveData data) {
        if(!(data is UnlockComboSavedData)){ return;}
        loadedData = (data as UnlockComboSavedData);

        if (loadedData.isBroken) {
            for (int i = 0; i < animatorToActivate.Length; i++) {
                animatorToActivate[i].Play("Close");
            }
            
            damageReceiver.SetActive(false);
            isOpened = true;
            activated = true;
            
            // Rebuilds the lying weapon from its saved info; the new collectible is tracked again,
            // so the next save still records it.
            if (loadedData.spawnPreviousWeaponOnGround) {
                SpawnWeaponGPEOnGround(loadedData.onGroundWeaponInfo);
            }
        }
    }
}
