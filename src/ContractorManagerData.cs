using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Représente la liste de contrats du jeu
/// </summary>
public class ContractorManagerData : GameData
{
	/// <summary>
	/// Each entry produces one Contract instance in ContractorManager.
	/// </summary>
	[SerializeField]
	private List<ContractData> contractsData = new List<ContractData>();
    public List<ContractData> ContractsData => contractsData;
}
