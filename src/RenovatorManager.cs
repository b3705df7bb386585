/*
 * Keeps one RenovatorContract per contract entry of the category and slot layout in
 * RenovatorManagerData. Start and ApplySavedContractorData work in the same order: clear the list,
 * take the saved instances, then link slot entries to instances, creating the missing ones. After
 * linking, a slot's default entry is selected when nothing in that slot is. Selecting a contract
 * goes through ChangeSelectedContract, which deselects the other contracts of its slot. A
 * separately saved list of forced renovator entries is queried and consumed by
 * CheckIfForcedContract.
 */
using FMODUnity;
using I2.Loc;
using Magic.Gameplay.BalanceSystem;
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
public class RenovatorManager : SingletonNoEdit<RenovatorManager>
{
	#region Data

	[SerializeField]
	private RenovatorManagerData data;

	private List<RenovatorContract> contractsInstances = new List<RenovatorContract>();
    public IReadOnlyCollection<RenovatorContract> RenovatorContracts => contractsInstances;

    /// <summary>
    /// Null when no data asset is assigned.
    /// </summary>
    public List<RenovatorManagerData.RenovatorCategoryData> RenovatorCategories => data?.CategoriesData;

    /// <summary>
    /// Entries flagged consumeAfterUse are removed by CheckIfForcedContract on their first match.
    /// </summary>
    private List<ForcedRenovatorObject> forcedRenovator = new List<ForcedRenovatorObject>();
    public IReadOnlyCollection<ForcedRenovatorObject> ForcedRenovator => forcedRenovator;

    [Serializable]
    public class ForcedRenovatorObject : ISaveCallbackReceiver {
        public bool consumeAfterUse;

        /// <summary>
        /// The data reference is not serialized. It round-trips as an ID through save_data.
        /// </summary>
        [NonSerialized]
        public RenovatorData data;

        public string save_data;


        public void OnAfterLoad() {
            data = (RenovatorData) SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(RenovatorData), save_data);
        }

        public void OnBeforeSave() {
            save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(RenovatorData), data);
        }
    }
    #endregion

    #region Manage New/Old Game
    /// <summary>
    /// Unlike ContractorManager there is no event relay here, so saved instances are only enabled
    /// before the slots are linked. The forced list is replaced by the saved one, or by an empty
    /// one when none was saved.
    /// </summary>
    public void ApplySavedContractorData()
	{
        ClearCurrentContracts();

        IReadOnlyCollection<RenovatorContract> savedContractsInstances = PersistentGameData.instance.GetCurrentRenovatorContracts();

        if (savedContractsInstances == null) // Create new data
        {
            contractsInstances = new List<RenovatorContract>();
            CreateContractsFromData();
        }
        else
		{
            if (savedContractsInstances != null)
                savedContractsInstances.CopyToCustomEnumerable(ref contractsInstances);

            foreach (var item in contractsInstances)
	        {
			    item.OnEnable();
	        }
	        CreateContractsFromData();
        }


        IReadOnlyCollection<ForcedRenovatorObject> savedForcedRenovatorObjects = PersistentGameData.instance.GetCurrentForcedRenovatorObjects();
        if (savedForcedRenovatorObjects == null) {
            forcedRenovator = new List<ForcedRenovatorObject>();
        } else {
            if(savedForcedRenovatorObjects != null)
                savedForcedRenovatorObjects.CopyToCustomEnumerable(ref forcedRenovator);
        }
    }
    #endregion
    #region Unity

    /// <summary>
    /// Same rebuild as ApplySavedContractorData, without touching the forced list.
    /// </summary>
    private void Start()
	{
        ClearCurrentContracts();
        IReadOnlyCollection<RenovatorContract> savedContractsInstances = PersistentGameData.instance.GetCurrentRenovatorContracts();
        if (savedContractsInstances == null)
		{
            
        }
        else
        {
            savedContractsInstances.CopyToCustomEnumerable(ref contractsInstances);
            foreach (var item in contractsInstances)
            {
                item.OnEnable();
            }
        }
        CreateContractsFromData();
    }

    private void OnDestroy()
	{
		foreach (var contractInstance in contractsInstances)
		{
			contractInstance.OnDisable();
		}
	}
    #endregion

    #region Privates

    /// <summary>
    /// For every slot entry, the link is reset and then set to the instance holding the same data
    /// reference, or to a new enabled instance. The last entry flagged isDefaultItem becomes the
    /// default. For example, a slot with A as default and B, neither selected, ends with A
    /// selected.
    /// </summary>
    private void CreateContractsFromData()
	{
		foreach (var categ in data.CategoriesData)
		{
            foreach (var slot in categ.SlotsData)
            {
                bool hasSelectedItem = false;
                RenovatorSlotData.ContractInfo defaultInfo = null;

                foreach (var item in slot.contracts)
                {
                    // Resetting first drops any link to an instance from a list cleared earlier.
                    item.AssociatedContract = null;
                    bool contractExists = false;
                    foreach (var contract in contractsInstances)
                    {
                        if (contract.Data == item.data)
                        {
                            item.AssociatedContract = contract;
                            contractExists = true;
                            if (contract.IsSelected)
                                hasSelectedItem = true;
                            break;
                        }
                    }

                    if (!contractExists)
                    {
                        RenovatorContract contract = new RenovatorContract(item.data);

                        contractsInstances.Add(contract);

                        contract.OnEnable();
                        item.AssociatedContract = contract;
                    }

                    if (item.isDefaultItem)
                        defaultInfo = item;
                }
                // Sélection de l'élément par défaut du slot si aucun n'est sélectionné
                if (!hasSelectedItem && defaultInfo != null) {
                    // SetSelected(true) calls back into the singleton's ChangeSelectedContract,
                    // which deselects the slot's other entries.
                    defaultInfo.AssociatedContract.SetSelected(true);
                }
                
            }
            
        }
    }

    private void ClearCurrentContracts()
	{
        if (contractsInstances == null)
            return;
        foreach (var item in contractsInstances)
        {
            item.OnDisable();
        }

        contractsInstances.Clear();
    }

    /// <summary>
    /// Matches by GUID, not by reference, and returns the first match or null. Every instance needs
    /// non-null Data.
    /// </summary>
    public RenovatorContract GetAssociatedContract(ContractData data) {
        foreach (var contract in contractsInstances)
            if (contract.Data.GetGuid() == data.GetGuid())
                return contract;

        return null;
    }

    /// <summary>
    /// Removal is followed at once by return, so the foreach never continues over the changed list.
    /// One entry is consumed per call.
    /// </summary>
    public bool CheckIfForcedContract(ContractData data) {
        foreach (var forcedObject in forcedRenovator) {
            if (forcedObject.data.GetGuid() == data.GetGuid()) {
                if (forcedObject.consumeAfterUse) {
                    forcedRenovator.Remove(forcedObject);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the first slot holding the contract's data by reference is handled. Every other linked
    /// entry there is deselected, so each entry's AssociatedContract must already be set.
    /// </summary>
    public void ChangeSelectedContract(RenovatorContract selectedContract)
    {
        foreach (var categ in RenovatorCategories) {
			foreach (var slot in categ.SlotsData)
			{
				bool isInSlot = false;
				foreach (var cSelect in slot.contracts)
				{
					if(cSelect.data == selectedContract.Data)
					{
						isInSlot = true;
						break;
					}
				}

				if (isInSlot)
				{
					foreach (var cSelect in slot.contracts)
					{
						if(cSelect.AssociatedContract != selectedContract)
                            cSelect.AssociatedContract.SetSelected(false);
					}
                    return;
				}
			}
        }
    }

    /// <summary>
    /// No duplicate check, so the same data can be added more than once.
    /// </summary>
    internal void AddForcedRenovatorObject(RenovatorData newData, bool newConsumeAfterUse) {
        ForcedRenovatorObject obj = new ForcedRenovatorObject() {
            data = newData,
            consumeAfterUse = newConsumeAfterUse
        };
        forcedRenovator.Add(obj);
    }

    /// <summary>
    /// Removes only the first entry with a matching GUID.
    /// </summary>
    internal void RemoveForcedRenovatorObject(RenovatorData removeData) {
        for(int i = 0; i < forcedRenovator.Count; i++) {
            if(forcedRenovator[i].data.GetGuid() == removeData.GetGuid()) {
                forcedRenovator.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// True when a selected instance has the same GUID as renovData.
    /// </summary>
    public bool CheckRenovatorDataActive(RenovatorData renovData) {
        foreach (var renov in contractsInstances) {
            if (renov.IsSelected && renov.Data.GetGuid() == renovData.GetGuid())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the data of lastBoughtContract, or null while that field is unset.
    /// </summary>
    public ContractData GetSelectedContractData() {
        if (lastBoughtContract != null) {
            return lastBoughtContract.Data;
        }
        return null;
    }

    /// <summary>
    /// Counts slot entries through the singleton, so data listed in two slots counts twice.
    /// </summary>
    public int GetAllContractsAmount()
    {
        int contracts = 0;
        foreach (var categ in SingletonNoEdit<RenovatorManager>.singleton.RenovatorCategories)
        {
            foreach (var slot in categ.SlotsData)
            {
                foreach (var item in slot.contracts)
                {
                    contracts ++;
                }
            }

        }
        return contracts;
    }

    /// <summary>
    /// Entries without a linked contract are skipped, and each entry whose contract has IsBuyed set
    /// counts once.
    /// </summary>
    public int GetAllBoughtContracts()
    {
        int boughtContracts = 0;
        foreach (var categ in SingletonNoEdit<RenovatorManager>.singleton.RenovatorCategories)
        {
            foreach (var slot in categ.SlotsData)
            {
                foreach (var item in slot.contracts)
                {
                    RenovatorContract currentContract = item.AssociatedContract;
                    if(currentContract != null)
                    {
                        if (currentContract.IsBuyed)
                            boughtContracts += 1;

                    }
                }
            }

        }
        return boughtContracts;
    }
    #endregion

    public System.Action<bool> OnRenovatorChoiceChange = null;
    /// <summary>
    /// Read by GetSelectedContractData.
    /// </summary>
    public Contract lastBoughtContract;


}
