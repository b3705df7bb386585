using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The actions that a damage receiver runs when it takes the damage this group is set for (its
/// death, for a reward), told who received it and who gave it.
/// </summary>
public class OnReceiveDamageActionGroup : GameData
{
    public List<GameAction> actions = new List<GameAction>();

    public void Execute(MonoBehaviour receiver, MonoBehaviour giver)
    {
        actions.Execute(receiver, giver);
    }
}
