/*
 * Fills the statistics panel from saved data, but only when Init is called, since Start and Update
 * are empty. Init writes the run count, the total play time in hours and minutes, the fastest
 * successful run, the highest unlocked difficulty, and a configurable list of named values read
 * from SavedStatisticsManager.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using I2.Loc;

public class GeneralStatisticsPanelUI : Magic.UI.UIModule
{
    public TextMeshProUGUI totalAttemps;
    public TextMeshProUGUI playtime;
    public TextMeshProUGUI bestTime;
    public TextMeshProUGUI bestMillliseconds;
    public TextMeshProUGUI bestCrisis;

    [Serializable]
    public class EventStatsLink
    {
        /// <summary>
        /// Used to identify the event
        /// </summary>
        public string eventName;
        public TextMeshProUGUI valueText;
    }

    /// <summary>
    /// The set of dynamic stats that will be displayed in the general panel
    /// </summary>
    public List<EventStatsLink> eventStatsLinks = new List<EventStatsLink>();

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init()
    {
        //Update attempts
        totalAttemps.SetText(PersistentGameData.instance.allData.runCount.ToString());

        //Update playtime
        var t = TimeSpan.FromSeconds(PersistentGameData.instance.allData.playTime);
        // Hours are not wrapped at 24: 93784 seconds has a TotalHours of about 26.05 and shows
        // "26h03".
        playtime.SetText(((int)t.TotalHours).ToString("D2") + "h" + t.Minutes.ToString("D2"));

        //find best time
        float realbestTime = -1.0f;

        // -1 stands for "no successful run yet"; in that case both best-time texts are left empty.
        foreach (var stats in PersistentGameData.instance.allData.statisticsData.allRunStatistics)
        {
            // Only runs with status SUCCEED or PARTIALSUCCEED count toward the best time.
            if (stats.runStatus != RunStatistics.RunStatus.SUCCEED && stats.runStatus != RunStatistics.RunStatus.PARTIALSUCCEED)
            {
                continue;
            }

            if (realbestTime == -1.0f || stats.runTime < realbestTime)
                realbestTime = stats.runTime;
        }

        bestTime.SetText(realbestTime == -1.0f ? "" : DA_GameRunManager.singleton.GetFormatedRunTimer(realbestTime));
        // The milliseconds text is optional and skipped when unassigned.
        bestMillliseconds?.SetText(realbestTime == -1.0f ? "" : DA_GameRunManager.singleton.GetFormatedRunTimerMillisecond(realbestTime));

        //Update Difficulty
        int lastUnlockDifficulty = SingletonNoEdit<DifficultySystemManager>.singleton.GetLastUnlockDifficulty() - 1;
        // The index is one below the last unlocked difficulty, so 3 shows the Roman numeral for 2.
        // Any negative index shows the easy-mode label instead.
        bestCrisis.SetText(lastUnlockDifficulty >= 0 ? StatisticsPanelUI.GetRomanNumeric(lastUnlockDifficulty) : LocalizationManager.GetTermTranslation(SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.statisticsPanelEasy));

        foreach (EventStatsLink link in eventStatsLinks)
        {
            // Each link's eventName is the key passed to the stats manager, and its value is
            // written as returned.
            link.valueText.SetText(SingletonNoEdit<SavedStatisticsManager>.singleton.GetStatValue(link.eventName));
        }
    }
}
