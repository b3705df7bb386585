/*
 * Tracks luck points gained by finishing quests and spent through ConsumeLuck. On entering
 * Breakroom or GameOver, it replaces its current events with one LuckIncreaseEvent per configured
 * entry. Finishing an event's quest adds that event's value and restarts the quest, so the reward
 * can repeat. Entering Game from any state other than Pause tears every event down.
 */
using System;
using System.Collections.Generic;
using DeathAP.Breakroom;
using DeathAP.Player;
using Magic.Gameplay.GameRunEvents;
using Magic.Progression;
using UnityEngine;

[RequireComponent(typeof(LootManager))]
public class LuckManager : MonoBehaviour
{
    public LuckManagerData data;
    
    public int CurrentLuckValue { get; private set; }

    /// <summary>
    /// Wraps one live quest instance built from a QuestContractData and reports each completion
    /// through OnQuestEnd.
    /// </summary>
    public class LuckIncreaseEvent
    {
        public Action<LuckIncreaseEvent> OnQuestEnd;
        
        public int IncreaseValue => increaseValue;
        public QuestContract Quest => quest;

        
        private int increaseValue = 10;
        private QuestContract quest;
        private QuestContractData questData;

        /// <summary>
        /// The quest is enabled and listened to at once, so progress counts from the moment of
        /// construction.
        /// </summary>
        public LuckIncreaseEvent(LuckManagerData.LuckIncreaseEventData luckIncreaseData)
        {
            questData = luckIncreaseData.questData;
            increaseValue = luckIncreaseData.luckIncreaseValue;
            quest = luckIncreaseData.questData.CreateInstance();
            quest.OnEnable();
            quest.RegisterOnFinishedListener(OnQuestDone);
        }

        /// <summary>
        /// Tears the current instance down and builds a new one from the same data, so progress
        /// starts from zero.
        /// </summary>
        public void RestartQuest()
        {
            Destroy();
            quest = questData.CreateInstance();
            quest.OnEnable();
            quest.RegisterOnFinishedListener(OnQuestDone);
        }

        public void Destroy()
        {
            if (quest != null)
            {
                quest.RegisterOnFinishedListener(OnQuestDone, false);
                quest.OnDisable();
                quest = null;
            }
        }
        
        /// <summary>
        /// Unregisters before notifying, because the handler calls RestartQuest and replaces this
        /// instance.
        /// </summary>
        private void OnQuestDone(QuestContract quest)
        {
            quest.RegisterOnFinishedListener(OnQuestDone, false);
            OnQuestEnd?.Invoke(this);
        }
    }

    List<LuckIncreaseEvent> luckIncreaseEvents = new List<LuckIncreaseEvent>();

    /// <summary>
    /// Nothing here checks for a lower bound, so the value can go below zero.
    /// </summary>
    public void ConsumeLuck(int luckPrice)
    {
        CurrentLuckValue -= luckPrice;
    }

    private void Start()
    {
        DA_GameRunManager.singleton.RegisterOnGameRunState(OnGameRunStateChanged);
    }

    private void OnDestroy()
    {
        DA_GameRunManager.singleton.RegisterOnGameRunState(OnGameRunStateChanged, false);
    }

    private void OnGameRunStateChanged(
        GameRunManager.EGameRunState previousState,
        GameRunManager.EGameRunState newState)
    {
        // Going from Pause back to Game counts as a resume and keeps the events. Any other entry
        // into Game clears them.
        if (previousState != GameRunManager.EGameRunState.Pause &&
            newState == GameRunManager.EGameRunState.Game)
        {
            DestroyCurrentEvents();
        }
        else if (newState == GameRunManager.EGameRunState.Breakroom || 
                 newState == GameRunManager.EGameRunState.GameOver)
        {
            // The old events are cleared first so that repeated entries do not stack duplicate
            // quests.
            DestroyCurrentEvents();
            foreach (var luckIncreaseData in data.luckIncreaseEventDatas)
            {
                var luckIncreaseEvent = new LuckIncreaseEvent(luckIncreaseData);
                luckIncreaseEvent.OnQuestEnd += OnLuckIncreaseQuestEnd;
                luckIncreaseEvents.Add(luckIncreaseEvent);
            }
            //Create new events
        }
    }

    private void OnLuckIncreaseQuestEnd(LuckIncreaseEvent luckEvent)
    {
        // The value is added before the restart, so every completion pays out once.
        CurrentLuckValue += luckEvent.IncreaseValue;
        luckEvent.RestartQuest();
    }

    private void DestroyCurrentEvents()
    {
        foreach (var e in luckIncreaseEvents)
        {
            // The handler is detached before Destroy so that a destroyed event cannot change luck.
            e.OnQuestEnd -= this.OnLuckIncreaseQuestEnd;
            e.Destroy();
        }
        luckIncreaseEvents.Clear();
    }


}
