/*
 * Shows the run's live contract instances in the pause menu, filling the validatedContractsUI
 * slots in order and showing noContract when there are none.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class BeforeElevatorPauseUI : MonoBehaviour
{
	public GameObject noContract;

	public List<BeforeElevatorContractUI> validatedContractsUI = new List<BeforeElevatorContractUI>();

	public void RefreshContractDisplay()
	{
		RefreshContractsUI(BeforeElevatorManager.singleton.CurrentContracts, validatedContractsUI, false);
	}


	private void RefreshContractsUI(List<BeforeElevatorContract> contracts, List<BeforeElevatorContractUI> contractsUI, bool rerollAnim)
	{
		noContract.SetActive(contracts.Count == 0);
		for (int i = 0; i < contractsUI.Count; i++)
		{
			// Slots past the contract count are hidden; contracts beyond the slot count are not
			// shown.
			if(i > contracts.Count - 1)
			{
				contractsUI[i].gameObject.SetActive(false);
				continue;
			}

			BeforeElevatorContractUI contractUI = contractsUI[i];
			contractUI.InitUI(contracts[i].Data, null, false);
			contractUI.gameObject.SetActive(true);

			if (rerollAnim)
				contractUI.PlayRerollAnim();
		}

	}
}
