using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Updatable actions that run together for a caller, from StartAll until StopAll with that caller.
/// </summary>
[Serializable]
public class UpdatableGameActionGroup
{
    public List<UpdatableGameAction> actions = new List<UpdatableGameAction>();

    [NonSerialized]
    private Dictionary<object, List<DelayableManager.DelayableData>> runs;

    /// <summary>
    /// Starting again for a caller that runs already restarts its actions. A null caller is kept
    /// under the group itself.
    /// </summary>
    public void StartAll(MonoBehaviour caller)
    {
        StopAll(caller);
        if (runs == null)
        {
            runs = new Dictionary<object, List<DelayableManager.DelayableData>>();
        }
        List<DelayableManager.DelayableData> started = new List<DelayableManager.DelayableData>();
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] != null)
            {
                started.Add(actions[i].Launch(caller));
            }
        }
        runs[(object)caller ?? this] = started;
    }

    public void StopAll(MonoBehaviour caller)
    {
        if (runs == null || !runs.TryGetValue((object)caller ?? this, out List<DelayableManager.DelayableData> started))
        {
            return;
        }
        runs.Remove((object)caller ?? this);
        for (int i = 0; i < started.Count; i++)
        {
            DelayableManager.EndThis(started[i].id);
        }
    }
}
