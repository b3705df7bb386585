using System.Collections.Generic;

/// <summary>
/// What a shop slot plays and does when it is activated.
/// </summary>
public class InGameShopItemTriggerData : GameData
{
    public string onActivateAnimTrigger = "Activate";

    /// <summary>
    /// Run with the slot as caller and the buyer as context.
    /// </summary>
    public List<GameAction> actionOnActivate = new List<GameAction>();
}
