/*
 * Weighted random-list entry holding a contract; its editor label shows the contract's name, or
 * "<None>" when empty.
 */
using Magic;
using System;
using UnityEngine;

[Serializable]
public class BE_ContractAndWeight : GameDataAndWeight<BeforeElevatorContractData>
{
    public BE_ContractAndWeight() { }
    public BE_ContractAndWeight(BE_ContractAndWeight toCopy) : base(toCopy) { }

    public override string EditorDescription => $"BE CONTRACT => {(this.item != null ? this.item.name : "<None>")}";
}
