using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player buys a type of contract from the shop  
/// </summary>  
public class BuyRenovatorItemGameRunEvent : GameRunEvent
{
    public ContractData contractData;

    /// <summary>
    /// Stores the renovator item's contract along with the value.
    /// </summary>
    public BuyRenovatorItemGameRunEvent(int value, ContractData contract) : base(value) {
        contractData = contract;
    }
}
