/*
 * Scriptable-object asset holding the soul counter's defaults, its clamp ceiling, its quest
 * definitions and the game-run events it reacts to. SoulCounterManager copies the base values into
 * a new save and reads them again on reset. It also builds one QuestSave per Quest and registers
 * each Event's handler.
 */
using System;
using System.Collections.Generic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using MagicPC.GameEditor;
using Sirenix.OdinInspector;
using UnityEngine;

public class SoulCounterManagerData : SingletonSerializedScriptableObject<SoulCounterManagerData>
{
    public bool hasBaseValue = true;
    
    /// <summary>
    /// Starting counter value, applied to a new save only when hasBaseValue is true.
    /// </summary>
    public int baseValue = 540562;

    public int baseMinIncreasePeriod = 2;
    public int baseMaxIncreasePeriod = 10;

    public int baseMinIncreasePerPeriod = 5;
    public int baseMaxIncreasePerPeriod = 50;

    /// <summary>
    /// Ceiling applied by SoulCounterManager.SetNumber.
    /// </summary>
    public int maxNumber = 100000;

    public List<Quest> quests = new List<Quest>();
    public List<Event> events = new List<Event>();
    
    [Serializable]
    public class Quest
    {
        public int ID = -1;
        public string questName = "New Quest";
        public bool waitForOtherQuests;
        /// <summary>
        /// IDs of other quests that must finish first. They are only consulted when
        /// waitForOtherQuests is set.
        /// </summary>
        [SoulCounterQuestName] public List<int> otherQuestsIds = new List<int>();
        public List<QuestContractData> questsToDo = new List<QuestContractData>();
        
        /// <summary>
        /// RESET gives the quest a new set of contracts after its actions run, while END leaves it
        /// finished.
        /// </summary>
        public EBehavior fullfilledBehavior;
        public List<GameAction> onQuestsFullfilledActions = new List<GameAction>();

        [Serializable]
        public enum EBehavior
        {
            RESET, 
            END
        }
    }
    
    [Serializable]
    public class Event
    {
        [PropertySpace] 
        public string eventName = "Event Name";
        public GameRunEventToListen gameRunEvent;
        public List<GameAction> actionsOnEvent;

        /// <summary>
        /// Actions run with a null caller, and only when the event both concerns this entry and
        /// passes its validity check.
        /// </summary>
        public void OnRecievedEvent(GameRunEvent evt)
        {
            if (IsEventValid(evt))
                actionsOnEvent?.Execute(null);
        }

        public bool IsEventValid(GameRunEvent evt)
        {
            return gameRunEvent.IsConcerned(evt) && gameRunEvent.IsValid(evt);
        }
    }
}

/// <summary>
/// Marker attribute with no members, placed on otherQuestsIds.
/// </summary>
public class SoulCounterQuestNameAttribute : System.Attribute {}
