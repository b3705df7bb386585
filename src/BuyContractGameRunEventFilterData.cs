using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using System;

public class BuyContractGameRunEventFilterData : GameRunEventFilterData
{
    public bool checkCategory = false;
    public ContractData.ECategory category;
    public bool checkWeaponType = false;
    public ContractData.WType weaponType;
    protected override Type EventType => typeof(BuyContractGameRunEvent);

    /// <summary>  
    /// From the base GameRunEvent, check if it is a BuyContractGameRunEvent and then if it has the specified category and type 
    /// </summary>  
    /// <param name="evt">Event to check.</param>  
    public override bool IsEventValid(GameRunEvent evt)
    {
        bool isValid = false;
        // A direct cast, so another event type throws here instead of reaching the null branch.
        BuyContractGameRunEvent buyEvent=(BuyContractGameRunEvent)evt;
        if (buyEvent != null) {
            // The two checks are ORed: a match on either enabled check is enough.
            if (checkCategory && buyEvent.contractData.Category==category) {
                isValid = true;
            }
            if (checkWeaponType && buyEvent.contractData.WeaponType == weaponType)
            {
                isValid = true;
            }
            // With both checks off, every buy event is accepted.
            if (!checkCategory && !checkWeaponType) {
                isValid = true;
            }
        }
        else { 
            MagicDebug.DebugLogError($"Event is not a {typeof(BuyContractGameRunEvent)}");
        }
        return isValid;
    }
}
