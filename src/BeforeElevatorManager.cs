/*
 * Tracks contract picking before a run: the current offers, the contracts picked so far, and the
 * live contract instances whose effects apply during the run. Each roll of offers is cached in
 * rollsByChoosedContract under the number of contracts already picked. Cancelling a pick therefore
 * restores the offers seen at that step, and reopening the menu shows them again instead of
 * rolling anew. Offers come from data.FillOneContractByDifficulty with a seeded MDSRandom,
 * reseeded from the instance id and run count. The first roll of a selection can swap its first
 * offer for a weapon gift contract.
 */
using Magic;
using Magic.Helpers;
using Rewired;
using System.Collections.Generic;

public class BeforeElevatorManager : SingletonNoEdit<BeforeElevatorManager>
{
	public BeforeElevatorData data;
	/// <summary>
	/// Live instances for the run; filled one at a time by AddToCurrentContracts or wholesale from
	/// the save in ApplySavedContracts.
	/// </summary>
	public List<BeforeElevatorContract> CurrentContracts { get; } = new List<BeforeElevatorContract>();
	public List<BeforeElevatorContractData> CurrentChoosedContracts { get; } = new List<BeforeElevatorContractData>();
	public List<BeforeElevatorContractData> CurrentProposedContracts => currentProposedContracts;
	private List<BeforeElevatorContractData> currentProposedContracts = new List<BeforeElevatorContractData>();
	/// <summary>
	/// Key is how many contracts were picked when the roll was shown; e.g. key 0 holds the offers
	/// for the first pick, key 2 those for the third.
	/// </summary>
	private Dictionary<int, List<BeforeElevatorContractData>> rollsByChoosedContract = new Dictionary<int, List<BeforeElevatorContractData>>();

	public System.Action<BeforeElevatorContractData> OnContractChoosed;

	private List<Flag> weaponGiftList = new List<Flag>();
	private Flag currentGiftedWeapon;

	private MDSRandom mdsRandom;
	public bool CanContractMore => CurrentChoosedContracts.Count < data.MaxChoosableQuests;
	public bool HasEnoughContracts => CurrentChoosedContracts.Count >= data.MinChoosableQuests;


	public IReadOnlyCollection<Flag> WeaponGiftList => weaponGiftList;
	public Flag CurrentGiftedWeapon => currentGiftedWeapon;

	#region Public Functions
	public void ApplyBeginEffectsContracts()
	{
		foreach (BeforeElevatorContract contract in CurrentContracts)
		{
			contract.ApplyBeginEffects();
		}
	}

	public void AddToCurrentContracts(BeforeElevatorContractData contractData)
	{
		BeforeElevatorContract contract = contractData.CreateInstance();
		CurrentContracts.Add(contract);
	}

	/// <summary>
	/// Applies only the newest instance, so each call must follow the AddToCurrentContracts for
	/// that contract.
	/// </summary>
	public void ApplyLastContractEffects()
	{
		if (CurrentContracts.Count > 0)
			CurrentContracts[CurrentContracts.Count - 1].ApplyBeginEffects();
	}


	/// <summary>
	/// With no reroll and a cached roll for this pick count, the cached offers are reused. If their
	/// count no longer matches the number of difficulties, that list is passed to
	/// FillOneContractByDifficulty with sameNbPossibleToChoose false, and no gift check runs. A
	/// reroll or missing cache rolls fresh, and fromReroll makes SaveCurrentRoll replace the cache
	/// rather than merge into it.
	/// </summary>
	public void RefreshCurrentProposedContracts(bool fromReroll)
	{
		currentProposedContracts.Clear();

		bool sameNbPossibleToChoose = true;
		if (!fromReroll && rollsByChoosedContract.ContainsKey(CurrentChoosedContracts.Count))
		{
			if(rollsByChoosedContract[CurrentChoosedContracts.Count].Count != data.GetNbPossibleDifficulties())
				sameNbPossibleToChoose = false;


			foreach (BeforeElevatorContractData contract in rollsByChoosedContract[CurrentChoosedContracts.Count])
			{
				currentProposedContracts.Add(contract);
			}
		}

		if (currentProposedContracts.Count == 0 || !sameNbPossibleToChoose)
		{
			data.FillOneContractByDifficulty(ref currentProposedContracts, mdsRandom, sameNbPossibleToChoose);
			if (sameNbPossibleToChoose)
			{
				CheckWeaponGift();
			}

			SaveCurrentRoll(fromReroll);
		}
	}

	/// <summary>
	/// Saves the offers now shown under the current count, then restores and drops the roll cached
	/// one step back. E.g. with two picks, key 2 keeps the current offers while key 1 is shown
	/// again and removed.
	/// </summary>
	public void CancelLastChoosedContract()
	{
		if (CurrentChoosedContracts.Count == 0)
			return;

		SaveCurrentRoll(false);

		currentProposedContracts.Clear();
		foreach (BeforeElevatorContractData contract in rollsByChoosedContract[CurrentChoosedContracts.Count - 1])
		{
			currentProposedContracts.Add(contract);
		}

		rollsByChoosedContract.Remove(CurrentChoosedContracts.Count - 1);
		CurrentChoosedContracts.RemoveAt(CurrentChoosedContracts.Count - 1);
	}

	/// <summary>
	/// The roll is saved under the pre-pick count before clearing, so the next refresh uses the
	/// cache for the new count or rolls a new one.
	/// </summary>
	public void ChooseContract(BeforeElevatorContractData contract)
	{
		if (!currentProposedContracts.Contains(contract))
		{
			MagicDebug.DebugLogError("Given run contract is not proposed !", this);
			return;
		}

		SaveCurrentRoll(false);

		currentProposedContracts.Clear();
		CurrentChoosedContracts.Add(contract);
		OnContractChoosed?.Invoke(contract);
	}

	/// <summary>
	/// The local data list here is not the BeforeElevatorData field. Without clearCurrentRoll, the
	/// current offers are merged into the cached list for this count, skipping duplicates, so an
	/// entry can hold offers from several rolls; with it, the entry holds only the current offers.
	/// </summary>
	private void SaveCurrentRoll(bool clearCurrentRoll)
	{
		List<BeforeElevatorContractData> data = null;
		if (clearCurrentRoll || !rollsByChoosedContract.TryGetValue(CurrentChoosedContracts.Count, out data))
		{
			data = new List<BeforeElevatorContractData>();
		}

		foreach(var proposedContract in CurrentProposedContracts)
		{
			if (!data.Contains(proposedContract))
			{
				data.Add(proposedContract);
			}
		}

		rollsByChoosedContract[CurrentChoosedContracts.Count] = data;
	}

	/// <summary>
	/// Runs only for the first pick with gifts queued. It draws one weapon with the seeded random,
	/// removes it from the gift list, and puts the gift contract in offer slot 0, which must exist.
	/// </summary>
	private void CheckWeaponGift()
	{
		if(CurrentChoosedContracts.Count == 0 && weaponGiftList.Count > 0)
		{
			int id = mdsRandom.GetSeededRandom().Next(0, weaponGiftList.Count);
			currentGiftedWeapon = weaponGiftList[id];
			weaponGiftList.RemoveAt(id);

			CurrentProposedContracts[0] = data.GiftWeaponContract;
		}
	}

	/// <summary>
	/// Matching is by Guid, not by reference; a null or untracked contract reports IN_PROGRESS.
	/// </summary>
	public BeforeElevatorContract.EState GetContractState(BeforeElevatorContractData contractData)
	{
		if (contractData == null)
			return BeforeElevatorContract.EState.IN_PROGRESS;

		foreach (var contract in CurrentContracts)
		{
			if (contract.Data.GetGuid() == contractData.GetGuid())
			{
				return contract.CurrenteState;
			}
		}

		return BeforeElevatorContract.EState.IN_PROGRESS;
	}

	public BeforeElevatorContract GetContract(BeforeElevatorContractData contractData)
	{
		if (contractData == null)
			return null;

		foreach (var contract in CurrentContracts)
		{
			if (contract.Data.GetGuid() == contractData.GetGuid())
			{
				return contract;
			}
		}

		return null;
	}


	/// <summary>
	/// Clears rolls and picks but keeps the contract instances, which are then enabled.
	/// </summary>
	public void StartRun()
	{
		rollsByChoosedContract.Clear();

		currentProposedContracts.Clear();
		CurrentChoosedContracts.Clear();

		EnableContracts();
	}

	public void EnableContracts()
	{
		foreach (BeforeElevatorContract contract in CurrentContracts)
		{
			contract.OnEnable();
		}
	}

	/// <summary>
	/// Drops rolls and disables and clears the instances, but leaves CurrentChoosedContracts as is.
	/// The new seed differs from the last one only when runCount has changed.
	/// </summary>
	public void StopRun()
	{
		rollsByChoosedContract.Clear();

		currentProposedContracts.Clear();

		ClearContracts();

		mdsRandom = new MDSRandom(true, GetInstanceID()+ PersistentGameData.instance.allData.runCount);
	}

	private void Start()
	{
		// Init seed for MDSRandom
		mdsRandom = new MDSRandom(true, GetInstanceID() + PersistentGameData.instance.allData.runCount);
		ApplySavedContracts();
	}

	public void AddWeaponToGiftList(Flag weaponFlag)
	{
		if (!weaponGiftList.Contains(weaponFlag))
		{
			weaponGiftList.Add(weaponFlag);

		}
	}

	public void ClearContracts()
	{
		if (CurrentContracts != null)
		{
			foreach (BeforeElevatorContract contract in CurrentContracts)
			{
				contract.OnDisable();
			}
		}

		CurrentContracts.Clear();
	}
	/// <summary>
	/// Replaces the instances with the saved ones without calling OnDisable on the previous ones;
	/// picks are left untouched.
	/// </summary>
	public void ApplySavedContracts()
	{
		// We clear all the current data (Best effort, mostly ok since we take everything from save)
		rollsByChoosedContract.Clear();
		currentProposedContracts.Clear();
		CurrentContracts.Clear();

		List<BeforeElevatorContract> savedContracts = DeathApPlayerData.Instance.GetCurrentRunContracts();
		if (savedContracts != null && savedContracts.Count > 0)
		{
			for(int i = 0; i < savedContracts.Count; i++)
				CurrentContracts.Add(savedContracts[i]);
		}
	}

	public void ApplySavedWeaponGift()
	{
		weaponGiftList.Clear();
		// The gift queue and the current gifted weapon both come from persistent data, so a gift
		// drawn earlier is restored as well.
		PersistentGameData.instance.GetBeforeElevatorWeaponGifts().CopyToCustomEnumerable(ref weaponGiftList);
		currentGiftedWeapon = PersistentGameData.instance.allData.beforeElevatorCurrentGiftWeapon;
	}
	#endregion
}
