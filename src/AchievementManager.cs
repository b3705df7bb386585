using System.Collections.Generic;
using Magic.Helpers;

/// <summary>
/// Unlocks each achievement of AchievementList once, when its condition is met: it is recorded in
/// the system save as activated, then handed to the Checker, and marked sent when the platform
/// confirms. Activated achievements that the platform has not confirmed are sent again after the
/// Checker's Init succeeds.
/// </summary>
public class AchievementManager : SingletonNoEdit<AchievementManager>
{
    public static bool InitDone { get; private set; }

    private AchievementCheckerBase checker;
    private readonly HashSet<string> beingChecked = new HashSet<string>();
    /// <summary>True from a successful Init until the unconfirmed achievements are sent again, which waits for the system save.</summary>
    private bool resendPending;

    /// <summary>
    /// Setting a checker starts its Init; a failed Init is tried again every frame.
    /// </summary>
    public AchievementCheckerBase Checker
    {
        get => checker;
        set
        {
            checker = value;
            InitDone = false;
            TryInitChecker();
        }
    }

    private void Update()
    {
        if (!InitDone)
            TryInitChecker();
        else if (resendPending)
            ResendNotSent();
    }

    private void TryInitChecker()
    {
        if (checker != null)
            checker.Init(OnCheckerInit);
    }

    private void OnCheckerInit(bool success)
    {
        if (!success || InitDone)
            return;

        InitDone = true;
        resendPending = true;
        ResendNotSent();
    }

    private void ResendNotSent()
    {
        SystemSaveData systemSaveData = SaveManager.GetSystemSavedData();
        if (systemSaveData == null || !SaveManager.singleton.systemFirstLoadDone)
            return;

        resendPending = false;
        AchievementSaveData saveData = systemSaveData.AchievementData;
        List<string> notSent = new List<string>();
        foreach (KeyValuePair<string, bool> activated in saveData.achievementsActivated)
        {
            if (!activated.Value)
                notSent.Add(activated.Key);
        }
        foreach (string uniqueName in notSent)
        {
            AchievementData data = AchievementList.Instance.GetAchievement(uniqueName);
            if (data != null)
                SendToChecker(data, saveData);
        }
    }

    public List<AchievementData> GetAllAchievements()
    {
        return AchievementList.Instance.achievements;
    }

    public void CheckAchievement(string uniqueName)
    {
        AchievementData data = AchievementList.Instance.GetAchievement(uniqueName);
        if (data == null)
        {
            MagicDebug.DebugLogError("Achievement : no achievement named " + uniqueName, this);
            return;
        }
        CheckAchievement(data);
    }

    /// <summary>
    /// An achievement can call back here while its completion is read (CheckIsCompleted); that
    /// inner call is ignored, the outer one unlocks.
    /// </summary>
    public void CheckAchievement(AchievementData data)
    {
        if (data == null || data.achievement == null || !beingChecked.Add(data.uniqueName))
            return;

        try
        {
            AchievementSaveData saveData = SaveManager.GetSystemSavedData().AchievementData;
            if (saveData.achievementsActivated.ContainsKey(data.uniqueName) || !data.achievement.CheckIsCompleted())
                return;

            saveData.SetSent(data, false);
            if (InitDone)
                SendToChecker(data, saveData);
        }
        finally
        {
            beingChecked.Remove(data.uniqueName);
        }
    }

    private void SendToChecker(AchievementData data, AchievementSaveData saveData)
    {
        checker.Unlock(data, sent =>
        {
            if (sent)
                saveData.SetSent(data, true);
        });
    }
}
