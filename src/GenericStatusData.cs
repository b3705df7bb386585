using System;
using System.Collections.Generic;
using UnityEngine;
using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// The settings of a status effect. A StatusBehavior that registers it gets the behaviour that
/// CreateInstance makes.
/// </summary>
public class GenericStatusData : GameData, IDatabaseSaved
{
    [SerializeField]
    private string guid = Guid.NewGuid().ToString();

    /// <summary>
    /// Seconds the status lasts; zero or less lasts until it is unregistered.
    /// </summary>
    public HandleFloat durationHandle = new HandleFloat(0f, "Duration", typeof(GenericStatusData));
    public HandleInt maxStackForThisStatusHandle = new HandleInt(1, "MaxStack", typeof(GenericStatusData));
    public bool useStatuFeedback;
    [StatuFeedback]
    public int statuFeedback;
    public List<MagicAsset> MagicAssetsDependencies = new List<MagicAsset>();

    public string GetGuid()
    {
        return guid;
    }

    public virtual GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new GenericStatusBehavior(this, caller, manager, specificStartTime);
    }

    /// <summary>
    /// Appends the values that the description of this status shows.
    /// </summary>
    public virtual void FillValuesAsString(ref List<string> values)
    {
        float duration = durationHandle.GetValue(PlayerSpawner.GetFirstPlayer()?.controller);
        if (duration > 0)
            values.Add(duration.ToString());
    }
}
