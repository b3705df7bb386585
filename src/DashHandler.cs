using System;

/// <summary>
/// The dash skill of a character: the state machine's Dash state runs FixedUpdateDash while
/// IsDashing and ExitDash when it leaves.
/// </summary>
public abstract class DashHandler : Skill
{
    [Serializable] public class Couple : FlagDataCouple<DashHandlerData> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<DashHandlerData, Couple> { }
    public CustomFlagToData allData = new CustomFlagToData();

    public abstract bool IsDashing { get; set; }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allData.DefaultData == null)
        {
            allData.SetDefaultData(UnityEngine.ScriptableObject.CreateInstance<DashHandlerData>());
        }
    }

    public abstract bool CanDashNow();
    /// <summary>Starts a dash; true when the caller must not act further this frame.</summary>
    public abstract bool PerformDash();
    public abstract void FixedUpdateDash();
    public abstract void ExitDash();
    public abstract void ResetAvailableAirDash();
}
