/*
 * Holds the runtime Contract instances built from ContractorManagerData and restores them from
 * PersistentGameData, together with temporary weapon-odds modifiers. Start and
 * ApplySavedContractorData work in the same order. They first clear the current list, which
 * disables and unsubscribes each instance. They then take the saved contracts, if any, and finally
 * add an instance for every ContractData that still has none. State changes of the contracts the
 * manager subscribes to are relayed through the single OnContractStateChanged event. Each
 * weapon-odds entry owns a GlobalDataModifier registered with GlobalDataModifierManager. That
 * modifier is not saved, so it is rebuilt from tag, rarity and increase value after loading.
 */
using FMODUnity;
using I2.Loc;
using Magic;
using Magic.Generation;
using Magic.Helpers;
using Magic.MagicMenu;
using Magic.Utils.Simple;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gère l'état des différents contrats du jeu
/// </summary>
public class ContractorManager : SingletonNoEdit<ContractorManager>
{
	#region Data

	/// <summary>
	/// Designer list of ContractData read by CreateContractsFromData. It is dereferenced without a
	/// null check, so it must be assigned before Start or ApplySavedContractorData run.
	/// </summary>
	[SerializeField]
	private ContractorManagerData data;

	/// <summary>
	/// Contracts returns this field on each call, so the read-only view follows the list even when
	/// ApplySavedContractorData replaces or refills it.
	/// </summary>
	private List<Contract> contractsInstances = new List<Contract>();
    public IReadOnlyCollection<Contract> Contracts => contractsInstances;
    public IReadOnlyCollection<WeaponOddsModifer> WeaponsOdds => weaponsOdds;
    private List<WeaponOddsModifer> weaponsOdds = new List<WeaponOddsModifer>();

    /// <summary>
    /// One temporary weight change on random lists. The tag and the rarity each select entries,
    /// increaseValue is the weight change, and weaponFlag is the key RemoveTemporaryWeaponOdds
    /// matches on.
    /// </summary>
    [Serializable]
    public class WeaponOddsModifer : ISaveCallbackReceiver {
        public string weaponTag;
        public string weaponRarity;
        public float increaseValue;

        /// <summary>
        /// Both references are runtime-only. weaponFlag round-trips through save_weaponFlag, and
        /// modifier must be rebuilt with EffectiveCreateWeaponOddsGlobalDataModifier after loading.
        /// </summary>
        [NonSerialized]
        public Flag weaponFlag;
        [NonSerialized]
        public GlobalDataModifier modifier;

        public string save_weaponFlag;

        /// <summary>
        /// Builds a new runtime GlobalDataModifier with an empty plain modifier list and two
        /// random-list entries, one filtered by weaponTag and one by weaponRarity, both changing
        /// weight with increaseValue. The name gets the tag appended, so tag Sword gives
        /// TEMP_WeaponOddsModifier_Sword.
        /// </summary>
        public void EffectiveCreateWeaponOddsGlobalDataModifier() {
            modifier = ScriptableObject.CreateInstance<GlobalDataModifier>();

            GlobalDataModifier.RandomListModifier randomListChanceModif = new GlobalDataModifier.RandomListModifier();
            randomListChanceModif.changeWeight = true;
            randomListChanceModif.weightChangeParameters = new GlobalDataModifier.FloatVariableOperation();
            randomListChanceModif.weightChangeParameters.value = increaseValue;
            randomListChanceModif.randomListTagFilter.Add(weaponTag);

            GlobalDataModifier.RandomListModifier randomListRarityModif = new GlobalDataModifier.RandomListModifier();
            randomListRarityModif.changeWeight = true;
            randomListRarityModif.weightChangeParameters = new GlobalDataModifier.FloatVariableOperation();
            randomListRarityModif.weightChangeParameters.value = increaseValue;
            randomListRarityModif.randomListTagFilter.Add(weaponRarity);

            modifier.modifiers = new List<GlobalDataModifier.VariableModifier>();
            modifier.randomListModifiers = new List<GlobalDataModifier.RandomListModifier>(2);
            modifier.randomListModifiers.Add(randomListChanceModif);
            modifier.randomListModifiers.Add(randomListRarityModif);
            modifier.isRuntimeTemporary = true;
            modifier.name = "TEMP_WeaponOddsModifier_" + weaponTag;
        }

        /// <summary>
        /// Destroys the ScriptableObject only. The callers in this class first remove it from
        /// GlobalDataModifierManager so no destroyed modifier stays registered.
        /// </summary>
        public void DestroyModifier() {
            UnityEngine.Object.Destroy(modifier);
        }

        /// <summary>
        /// Resolves the flag from its saved ID through ScriptableSaveDatabase. The modifier is not
        /// restored here.
        /// </summary>
        public void OnAfterLoad() {
            weaponFlag = (Flag) SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_weaponFlag);
        }

        /// <summary>
        /// Stores the flag as a savable ID because weaponFlag itself is not serialized.
        /// </summary>
        public void OnBeforeSave() {
            save_weaponFlag = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(Flag), weaponFlag);
        }
    }
    #endregion

    #region Contracts

    /// <summary>
    /// Passes the contract, its old state and its new state, forwarded from every contract
    /// subscribed through OnContractStateChangedCallback.
    /// </summary>
    public event Action<Contract, Contract.EContractState, Contract.EContractState> OnContractStateChanged;

    /// <summary>
    /// Fills sortedList with contracts of the given type whose category is in wantedCategories.
    /// UNLOCKED ones come first, ordered by CompareContractByFinalPrice, followed by every other
    /// state ordered by CompareContractByState. For example, two unlocked contracts and one bought
    /// contract give the two unlocked ones in price order, then the bought one. sortedList must be
    /// non-null because it is cleared directly.
    /// </summary>
    public void FillContractsSorted(ContractData.EType type, ContractData.ECategory wantedCategories, ref List<Contract> sortedList)
	{
        sortedList.Clear();
        List<Contract> completedContracts = new List<Contract>();

		foreach (var item in contractsInstances)
		{
            // HasFlag is true when all bits of the contract's category are set in
            // wantedCategories, so a category value of zero matches any filter. Contracts with
            // null Data are skipped here and logged just below.
            if (item.Data && item.Data.Type == type && wantedCategories.HasFlag(item.Data.Category))
            {
                if (item.ContractState == Contract.EContractState.UNLOCKED)
                {
                    sortedList.Add(item);
                }
                else
				{
                    completedContracts.Add(item);
                }
            }

            if(item.Data == null)
				MagicDebug.DebugLogError("ContractorManager : Contract data is null");                
		}
        completedContracts.Sort(Contract.CompareContractByState);
        sortedList.Sort(Contract.CompareContractByFinalPrice);
        sortedList.AddRange(completedContracts);
    }
    

    /// <summary>
    /// Allocates sortedList when null, then orders all matches together by CompareContractByState
    /// without putting unlocked ones first. Data is dereferenced, so every contract needs non-null
    /// Data here.
    /// </summary>
    public void GetSortedContractsFilterByCategoriesAndType(ContractData.EType type, ContractData.ECategory wantedCategories, ref List<Contract> sortedList)
	{
        if (sortedList == null)
            sortedList = new List<Contract>();

        sortedList.Clear();
        foreach (var item in contractsInstances)
		{
            if (item.Data.Type == type && wantedCategories.HasFlag(item.Data.Category))
			{
                sortedList.Add(item);
            }
		}

        sortedList.Sort(Contract.CompareContractByState);
    }
    #endregion

    #region Manage New/Old Game

    /// <summary>
    /// The three counts are filled only in Start from GetContractAmountByWeaponType.
    /// ApplySavedContractorData does not recompute them.
    /// </summary>
    private int capeContractsAmount = 0;
    public int CapeContractsAmount => capeContractsAmount;
    
    private int spellContractsAmount = 0;
    public int SpellContractsAmount => spellContractsAmount;

    private int scytheContractsAmount = 0;
    public int ScytheContractsAmount => scytheContractsAmount;

    /// <summary>
    /// applied saved contract, in case of new game or continue game
    /// </summary>
    public void ApplySavedContractorData()
	{
        // Clearing first disables and unsubscribes the previous instances and clears insights, so
        // no old contract keeps raising events into this manager.
        ClearCurrentContracts();

        IReadOnlyCollection<Contract> savedContractsInstances = PersistentGameData.instance.GetCurrentContracts();

        // Null means nothing was saved, so every contract is created fresh from data.
        if (savedContractsInstances == null) //not valid data when values was not set, create new data
        {
            contractsInstances = new List<Contract>();
            CreateContractsFromData();
        }
        else
		{
            if (savedContractsInstances != null)
                savedContractsInstances.CopyToCustomEnumerable(ref contractsInstances);
		    // Saved contracts are enabled and subscribed before CreateContractsFromData, which
		    // then adds instances only for ContractData assets absent from the save.
		    foreach (var item in contractsInstances)
	        {
			    item.OnEnable();
			    item.onContractStateChange += OnContractStateChangedCallback;
	        }
	        CreateContractsFromData();
        }

        // Part weapons odds
        ClearTemporaryWeaponOdds();
        // Saved odds entries replace the list. The previous entries were already unregistered and
        // destroyed by ClearTemporaryWeaponOdds.
        IReadOnlyCollection<WeaponOddsModifer> savedWeaponsOdds = PersistentGameData.instance.GetCurrentWeaponsOddsModifiers();
        if (savedWeaponsOdds == null) { // Auto assign new list
            weaponsOdds = new List<WeaponOddsModifer>();
        } else {
            if (savedWeaponsOdds != null)
                savedWeaponsOdds.CopyToCustomEnumerable(ref weaponsOdds);

            // The modifier is not serialized, so each loaded entry gets a new one. It is
            // registered only when a GlobalDataModifierManager exists.
            foreach (WeaponOddsModifer wodd in weaponsOdds) {
                wodd.EffectiveCreateWeaponOddsGlobalDataModifier();
                GlobalDataModifierManager.singleton?.AddModifier(wodd.modifier);
            }
        }

        // Apply insight saved data
        ContractorInsightManager.singleton?.ApplySavedData();
    }
    #endregion
    #region Stats
    /// <summary>
    /// get all contracts by its type
    /// </summary>
    public int GetContractAmountByWeaponType(ContractData.WType weaponType)
    {
        // Counts contracts in the WEAPONS category whose WeaponType matches. Every contract must
        // have non-null Data.
        int contractAmoutByType = 0;

        foreach (var item in contractsInstances)
        {
            if (item.Data.Category == ContractData.ECategory.WEAPONS)
                    if (item.Data.WeaponType == weaponType)
                        contractAmoutByType++;
        }

        return contractAmoutByType;
    }

    /// <summary>
    /// get all bought contracts by its type
    /// </summary>
    public int GetBoughtContractAmountByWeaponType(ContractData.WType weaponType)
    {
        // Uses the same filter as GetContractAmountByWeaponType but counts only contracts with
        // IsBuyed set.
        int contractAmoutByType = 0;

        foreach (var item in contractsInstances)
        {
            if (item.Data.Category == ContractData.ECategory.WEAPONS)
                if (item.Data.WeaponType == weaponType && item.IsBuyed)
                    contractAmoutByType++;
        }

        return contractAmoutByType;
    }

    /// <summary>
    /// get number of total contracts 
    /// </summary>
    public int GetTotalContractAmount()
    {
        return contractsInstances.Count;
    }

    /// <summary>
    /// get number of total bought contracts
    /// </summary>
    public int GetAllBoughtContractsAmount()
    {
        // Counts every instance with IsBuyed, whatever its category or type.
        int boughtContractAmout = 0; 

        foreach (var item in contractsInstances)
        {
            if (item.IsBuyed)
                boughtContractAmout++;
        }
        return boughtContractAmout;
    }
    #endregion
    #region Unity

    /// <summary>
    /// Loads saved contracts, if any, then adds instances for ContractData assets missing from
    /// them. Only the ones created here by CreateContractsFromData are enabled and subscribed.
    /// Weapon odds and insights are not touched.
    /// </summary>
    private void Start()
	{
        ClearCurrentContracts();
        IReadOnlyCollection<Contract> savedContractsInstances = PersistentGameData.instance.GetCurrentContracts();
        if (savedContractsInstances == null)
		{
            
        }
        else
        {
            savedContractsInstances.CopyToCustomEnumerable(ref contractsInstances);
        }
        CreateContractsFromData();

        //stats debug
        capeContractsAmount = GetContractAmountByWeaponType(ContractData.WType.CAPE);
        spellContractsAmount = GetContractAmountByWeaponType(ContractData.WType.SPELL);
        scytheContractsAmount = GetContractAmountByWeaponType(ContractData.WType.SCYTHE);
    }

	private void OnDestroy()
	{
		// Disables each instance and detaches the relay handler. Removing a handler that was never
		// added has no effect in C#.
		foreach (var contractInstance in contractsInstances)
		{
			contractInstance.OnDisable();
            contractInstance.onContractStateChange -= OnContractStateChangedCallback;
		}
	}
    #endregion

    #region Privates

    /// <summary>
    /// Adds one instance for each ContractData that no instance holds by reference. A data asset
    /// listed twice still gets only one instance, because the second pass finds the instance made
    /// by the first. The lookup is a linear scan of the instances for each data asset.
    /// </summary>
    private void CreateContractsFromData()
	{
		foreach (var contractData in data.ContractsData)
		{
            bool contractExists = false;
            foreach (var item in contractsInstances)
            {
                if(item.Data == contractData)
				{
                    contractExists = true;
                    break;
				}
            }

            if(!contractExists)
			{
                // The data's own factory creates the instance, so the Contract subtype depends on
                // the ContractData.
                Contract contract = contractData.CreateContractInstance();

                contractsInstances.Add(contract);

			    contract.OnEnable();
			    contract.onContractStateChange += OnContractStateChangedCallback;
            }
        }
	}

    private void ClearCurrentContracts()
	{
        // A null list has nothing to disable, so insights are left as they are in that case.
        if (contractsInstances == null)
            return;
        foreach (var item in contractsInstances)
        {
            item.OnDisable();
            item.onContractStateChange -= OnContractStateChangedCallback;
        }
            
        contractsInstances.Clear();

        ContractorInsightManager.singleton?.ClearCurrentInsights();
    }

    private void OnContractStateChangedCallback(Contract contract, Contract.EContractState oldState, Contract.EContractState newState)
    {
        OnContractStateChanged?.Invoke(contract, oldState, newState);
    }

    #endregion



    #region Weapons Odds

    /// <summary>
    /// Builds and registers the modifier before storing the entry. Several calls with the same flag
    /// create separate entries, and RemoveTemporaryWeaponOdds removes them all together.
    /// </summary>
    public void AddTemporaryWeaponOdds(Flag weaponFlag, string weaponTag, string weaponRarity, float increaseValue) {
        WeaponOddsModifer newWeaponOdds = new WeaponOddsModifer() { weaponTag = weaponTag, weaponFlag = weaponFlag, increaseValue = increaseValue, weaponRarity = weaponRarity };
        newWeaponOdds.EffectiveCreateWeaponOddsGlobalDataModifier();
        GlobalDataModifierManager.singleton?.AddModifier(newWeaponOdds.modifier);
        weaponsOdds.Add(newWeaponOdds);
    }
    
    public void RemoveTemporaryWeaponOdds(Flag weaponFlag) {
        try {
            // After RemoveAt the next entry shifts into index i, so i-- makes the loop test it too
            // and every entry with the flag is removed. Exceptions are logged, not rethrown.
            for(int i = 0; i < weaponsOdds.Count; i++) {
                if (weaponsOdds[i].weaponFlag == weaponFlag) {
                    GlobalDataModifierManager.singleton?.RemoveModifier(weaponsOdds[i].modifier, false);
                    weaponsOdds[i].DestroyModifier();
                    weaponsOdds.RemoveAt(i);
                    i--;
                }
            }
        } catch (Exception e) {
            MagicDebug.DebugLogException(e);
        }
    }

    public void ClearTemporaryWeaponOdds() {
        // Each modifier is unregistered and destroyed before the list is cleared, so none stays
        // active in GlobalDataModifierManager.
        for(int i = 0; i < weaponsOdds.Count; i++) {
            GlobalDataModifierManager.singleton?.RemoveModifier(weaponsOdds[i].modifier, false);
            weaponsOdds[i].DestroyModifier();
        }
        weaponsOdds.Clear();
    }
    #endregion
}
