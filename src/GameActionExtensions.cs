using System.Collections.Generic;
using UnityEngine;

public static class GameActionExtensions
{
    /// <summary>
    /// Runs each action in order with the caller; empty slots are skipped.
    /// </summary>
    public static void Execute(this IReadOnlyList<GameAction> actions, MonoBehaviour caller = null, Object context = null)
    {
        if (actions == null)
        {
            return;
        }
        for (int i = 0; i < actions.Count; i++)
        {
            GameAction action = actions[i];
            if (action == null)
            {
                continue;
            }
            if (context == null)
            {
                action.Action(caller);
            }
            else
            {
                action.Action(caller, context);
            }
        }
    }

    /// <summary>
    /// Appends, in order, the value text of each action that has one.
    /// </summary>
    public static void FillGameActionValues(this IReadOnlyList<GameAction> actions, ref List<string> values)
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] is IGameActionWithValue actionWithValue)
            {
                values.Add(actionWithValue.GetValueAsString());
            }
        }
    }
}
