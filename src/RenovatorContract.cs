/*
 * Contract used by renovator slots. It adds a saved selection flag and its own quest progression,
 * which skips states without quest data. Selecting it asks RenovatorManager to deselect the others
 * in its slot.
 */
using Magic.Enumerations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using UnityEngine;

[Serializable]
public class RenovatorContract : Contract
{
	[SerializeField]
	private bool isSelected = false;
	public bool IsSelected => isSelected;
    
	public RenovatorContract(ContractData data): base(data)
	{

	}

	public override void CreateQuestForCurrentState(bool forced=false)
	{
        if (IsBuyed)
            return;

        if (forced)
            currentQuest = null;

        // Stops once a quest exists, once the state is BUYED, or at UNLOCKED with a nonzero base
        // price. A state without quest data moves to the next enum value, so a free contract goes
        // on past UNLOCKED.
        while(currentQuest == null && ContractState != EContractState.BUYED && ( ContractState != EContractState.UNLOCKED || Data.ContractReward.BaseRewardPrice == 0) )
		{
			QuestContractData data = Data.GetQuestData(ContractState);
			if(data != null)
                currentQuest = data.CreateInstance();
            else
                ChangeState(ContractState+1);
		}
	}

	public void SetSelected(bool select)
	{
		isSelected = select;

		// Deselecting only clears the flag and does not call the manager back, which keeps
		// ChangeSelectedContract from recursing.
		if (select)
		{
			RenovatorManager.singleton.ChangeSelectedContract(this);
		}
	}

}
