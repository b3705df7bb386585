using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Actions that a timeline runs through its signals; the component keeps them referenced so their
/// dependencies are loaded with the object.
/// </summary>
public class TimelineGameActions : MonoBehaviour
{
    public List<GameAction> actions = new List<GameAction>();

    public void ExecuteActions()
    {
        actions.Execute(this);
    }
}
