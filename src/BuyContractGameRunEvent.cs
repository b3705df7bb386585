using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// GameRunEvent when the player buy a number of contract from the shop  
/// </summary>  
public class BuyContractGameRunEvent : GameRunEvent
{
    public ContractData contractData;

    /// <summary>
    /// Stores the contract bought along with the count value.
    /// </summary>
    public BuyContractGameRunEvent(int value, ContractData data) : base(value)
    {
        contractData = data;
    }
}
