/*
 * Keeps a list of event-driven counters in step with the persisted statistics. ApplySavedData
 * unsubscribes every counter, makes sure the persisted containers exist, loads each count by name
 * and then resubscribes. FillToPermanentData writes the counts back, overwriting entries whose
 * name matches and appending the rest. Counters and saved entries are matched only by name, and
 * GetStatValue reads one counter as text.
 */
using System.Collections.Generic;
using Magic.AchievementsEvents;
using Magic.Helpers;
using PG.Utility;

public class SavedStatisticsManager : SingletonNoEdit<SavedStatisticsManager>
{
    public SavedStatisticsManagerData data; 

    public void ApplySavedData()
    {
        // Unsubscribing before the later OnEnable means repeated calls to ApplySavedData never
        // register the same handler twice.
        for (int i = 0; i < data.allGeneralStats.Count; i++)
        {
            data.allGeneralStats[i].OnDisable();
        }
            
        if (PersistentGameData.instance.allData.statisticsData == null)
        {
            PersistentGameData.instance.allData.statisticsData = new StatisticsData();
        }
        if (PersistentGameData.instance.allData.statisticsData.eventBaseStats == null)
        {
            PersistentGameData.instance.allData.statisticsData.eventBaseStats = new List<StatisticsData.EventBaseStats>();
        }
        
        for (int i = 0; i < data.allGeneralStats.Count; i++)
        {
            // Resetting before the search makes a counter with no saved entry start at 0; if
            // several saved entries share a name, the last one read wins.
            data.allGeneralStats[i].Count = 0;
            for (var j = 0; j < PersistentGameData.instance.allData.statisticsData.eventBaseStats.Count; j++)
            {
                if (PersistentGameData.instance.allData.statisticsData.eventBaseStats[j].name == data.allGeneralStats[i].name)
                {
                    data.allGeneralStats[i].Count = PersistentGameData.instance.allData.statisticsData.eventBaseStats[j].value;
                }
            }
                
            data.allGeneralStats[i].OnEnable();
        }
    }

    internal void FillToPermanentData()
    {
        if (PersistentGameData.instance.allData.statisticsData == null)
        {
            PersistentGameData.instance.allData.statisticsData = new StatisticsData();
        }
        if (PersistentGameData.instance.allData.statisticsData.eventBaseStats == null)
        {
            PersistentGameData.instance.allData.statisticsData.eventBaseStats = new List<StatisticsData.EventBaseStats>();
        }
        
        for (int i = 0; i < data.allGeneralStats.Count; i++)
        {
            bool found = false;
            for (var j = 0; j < PersistentGameData.instance.allData.statisticsData.eventBaseStats.Count; j++)
            {
                if (PersistentGameData.instance.allData.statisticsData.eventBaseStats[j].name == data.allGeneralStats[i].name)
                {
                    // Every saved entry with a matching name is overwritten, so duplicates all
                    // receive the same value, and a new entry is appended only when none matched.
                    PersistentGameData.instance.allData.statisticsData.eventBaseStats[j].value = data.allGeneralStats[i].Count;
                    found = true;
                }
            }

            if (!found)
            {
                var newStat = new StatisticsData.EventBaseStats();
                newStat.name = data.allGeneralStats[i].name;
                newStat.value = data.allGeneralStats[i].Count;
                PersistentGameData.instance.allData.statisticsData.eventBaseStats.Add(newStat);
            }
        }
        
    }

    public string GetStatValue(string statName)
    {
        for (var i = 0; i < data.allGeneralStats.Count; i++)
        {
            if (data.allGeneralStats[i].name == statName)
            {
                return data.allGeneralStats[i].Count.ToString();
            }
        }

        // A missing name yields this marker text rather than null.
        return "STAT NOT FOUND";
    }
}

public class SavedStatisticsManagerData : GameData
{
    public List<GeneralStatisticData> allGeneralStats;


    [System.Serializable]
    public class GeneralStatisticData : Magic.Gameplay.GameRunEvents.GameRunEventToListen
    {
        /// <summary>
        /// ValueCount sums event values, EventCount counts events and MaxValue keeps the highest
        /// value seen; for events with values 3 then 5 these give 8, 2 and 5.
        /// </summary>
        public enum CountType { ValueCount, EventCount, MaxValue }
            
        public string name;

        public CountType countType;
        
        
        /// <summary>
        /// This value is stored and restored only through FillToPermanentData and ApplySavedData,
        /// keyed by name.
        /// </summary>
        public int Count { get; set; }
        
        public void OnEnable()
        {
            SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton
                .RegisterOnGameRunEvent(eventName, OnEventReceived);
        }

        public void OnDisable()
        {
            // Passing false to the same registration call removes the handler that OnEnable added.
            SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton
                .RegisterOnGameRunEvent(eventName, OnEventReceived, false);
        }

        private void OnEventReceived(Magic.Gameplay.GameRunEvents.GameRunEvent evt)
        {
            // Events must pass both base-class checks, IsConcerned and IsValid, before they can
            // change Count.
            if (!IsConcerned(evt)) return;
            if (IsValid(evt))
            {
                switch (countType)
                {
                    default:
                        break;
                    case CountType.ValueCount:
                        Count += evt.value;
                        break;
                    case CountType.EventCount:
                        Count++;
                        break;
                    case CountType.MaxValue:
                        Count = UnityEngine.Mathf.Max(Count,evt.value);
                        break;
                }
            }
        }
    }
}
