/*
 * Keeps a capped soul counter that, while RUNNING, grows by a random amount after a random whole
 * number of seconds, and tracks quest groups whose completion runs configured actions. All
 * changing state lives in the nested Save object. ApplySavedData rebuilds it from persisted data
 * or from the data asset's defaults, and it must run before the counter, bounds or quests are
 * used. Game actions change the value and the two bound pairs through the public methods, and
 * every set or increase of a bound passes through CheckLimits. Quest contracts report back through
 * QuestSave, which calls OnQuestDone when its last contract finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

public class SoulCounterManager : SingletonNoEdit<SoulCounterManager>
{
    // Singleton
    public SoulCounterManagerData data;

    [HideInInspector]
    public Action<EState, EState> OnStateChanged;

    [HideInInspector]
    public Action<int, int> OnCurrentCountChanged;
    
    [HideInInspector]
    public Save save;

    void Start()
    {
        // Start subscribes and OnDisable unsubscribes the same data.events entries, so that list
        // should not change in between.
        RegisterEvents(true);
    }
    void OnDisable()
    {
        RegisterEvents(false);
    }

    public void ChangeState(EState newState)
    {
        // Returning early on the same state keeps a second increase coroutine from starting when
        // RUNNING is requested twice.
        if(newState == save.soulCounterState)
            return;

        EState oldState = save.soulCounterState;
        save.soulCounterState = newState;
        OnStateChanged?.Invoke(oldState, save.soulCounterState);

        // Leaving RUNNING stops every coroutine on this component, so a wait already in progress
        // adds nothing.
        if (newState == EState.RUNNING)
            StartCoroutine(IncreaseCounterCoroutine());
        else
            StopAllCoroutines();
    }
    
    public void SetNumber(int number)
    {
        int oldValue = save.soulCounterValue;

        // Only the upper bound is clamped. With maxNumber 100000, a value of 99990 plus 50 is
        // stored as 100000, while negative numbers pass unchanged.
        if(number < data.maxNumber)
            save.soulCounterValue = number;
        else
            save.soulCounterValue = data.maxNumber;

        OnCurrentCountChanged?.Invoke(oldValue, save.soulCounterValue);
    }

    public void AddValue(int value)
    {
        SetNumber(save.soulCounterValue + value);
    }

    /// <summary>
    /// -1 means leave that bound as it is, so this method cannot set a bound to -1.
    /// </summary>
    public void ChangePeriodBounds(int minPeriod = -1, int maxPeriod = -1)
    {
        if (minPeriod != -1)
            save.minIncreasePeriod = minPeriod;

        if (maxPeriod != -1)
            save.maxIncreasePeriod = maxPeriod;
        
        CheckLimits();
    }

    public void IncreasePeriodBounds(int minIncrease = 0, int maxIncrease = 0)
    {
        save.minIncreasePeriod += minIncrease;
        save.maxIncreasePeriod += maxIncrease;
        
        CheckLimits();
    }

    /// <summary>
    /// Restores the data-asset defaults without calling CheckLimits, so the resulting pair is not
    /// reordered.
    /// </summary>
    public void ResetPeriodBounds(bool min, bool max)
    {
        if (min)
            save.minIncreasePeriod = data.baseMinIncreasePeriod;

        if(max)
            save.maxIncreasePeriod = data.baseMaxIncreasePeriod;
    }

    public void ChangePerPeriodIncrease(int minPerPeriodIncrease = -1, int maxPerPeriodIncrease = -1)
    {
        if (minPerPeriodIncrease != -1)
            save.minIncreasePerPeriod = minPerPeriodIncrease;

        if (maxPerPeriodIncrease != -1)
            save.maxIncreasePerPeriod = maxPerPeriodIncrease;
        
        CheckLimits();
    }

    public void IncreasePerPeriodIncrease(int minIncrease = 0, int maxIncrease = 0)
    {
        save.minIncreasePerPeriod += minIncrease;
        save.maxIncreasePerPeriod += maxIncrease;
        
        CheckLimits();
    }

    public void ResetPerPeriodIncrease(bool min, bool max)
    {
        if (min)
            save.minIncreasePerPeriod = data.baseMinIncreasePerPeriod;

        if(max)
            save.maxIncreasePerPeriod = data.baseMaxIncreasePerPeriod;
    }

    /// <summary>
    /// Keeps both pairs non-negative, with max at least min, by raising max and never lowering min.
    /// For example, min 12 and max 10 become 12 and 12, and a min of -3 becomes 0.
    /// </summary>
    void CheckLimits()
    {
        if(save.minIncreasePeriod < 0)
            save.minIncreasePeriod = 0;

        if (save.maxIncreasePeriod <= save.minIncreasePeriod)
            save.maxIncreasePeriod = save.minIncreasePeriod;

        if (save.minIncreasePerPeriod < 0)
            save.minIncreasePerPeriod = 0;

        if (save.maxIncreasePerPeriod <= save.minIncreasePerPeriod)
            save.maxIncreasePerPeriod = save.minIncreasePerPeriod;
    }
    
    public void RegisterEvents(bool register)
    {
        // Each entry's own handler is passed to the game-run manager, which registers or
        // unregisters it under the entry's event name depending on register.
        foreach (SoulCounterManagerData.Event evt in data.events)
        {
            GameRunManager.singleton.RegisterOnGameRunEvent(evt.gameRunEvent.eventName, evt.OnRecievedEvent, register);
        }
    }

    public void OnQuestDone(QuestSave questSave)
    {
        // The loop does not stop at a match, so every data entry with the finished ID runs its
        // actions and its reset. Any data quest whose otherQuestsIds holds that ID is then told it
        // finished.
        foreach (var currentQuest in data.quests)
        {
            if (currentQuest.ID == questSave.ID)
            {
                currentQuest.onQuestsFullfilledActions?.Execute(this);
                
                // on ne clear pas si on continue d'autres quêtes
                if(currentQuest.fullfilledBehavior == SoulCounterManagerData.Quest.EBehavior.RESET)
                {
                    // RecreateQuests appends, and the list is empty here because its last contract
                    // was just removed. OnEnable then hooks the new contracts. An END quest keeps
                    // its empty list and stays finished.
                    questSave.RecreateQuests(currentQuest.questsToDo);
                    questSave.OnEnable();
                }
            }
            
            // On cherche une quête qui attend sur les autres quêtes pour finir
            if(currentQuest.waitForOtherQuests && currentQuest.otherQuestsIds.Contains(questSave.ID))
                GetQuestSaveFromData(currentQuest).AddDoneQuests(questSave.ID);
        }
    }
    
    /// <summary>
    /// Both random draws happen before the wait, so bound changes made during the wait only affect
    /// the next cycle. The int overload of Random.Range excludes its upper end, hence the +1:
    /// bounds 2 and 10 give a wait of 2 to 10 whole seconds, and 5 and 50 give an increase of 5 to
    /// 50.
    /// </summary>
    IEnumerator IncreaseCounterCoroutine()
    {
        float wait = UnityEngine.Random.Range(save.minIncreasePeriod, save.maxIncreasePeriod+1);
        int randomIncrease = UnityEngine.Random.Range(save.minIncreasePerPeriod, save.maxIncreasePerPeriod+1);

        yield return new WaitForSeconds(wait);
        
        AddValue(randomIncrease);

        // Starting a fresh coroutine only while the state is still RUNNING chains the cycles
        // without a loop.
        if (save.soulCounterState == EState.RUNNING)
            StartCoroutine(IncreaseCounterCoroutine());
    }
    
    /// <summary>
    /// Disabling first unhooks the contracts' finished listeners, so discarded contracts cannot
    /// call back into their quest after the list is cleared.
    /// </summary>
    void ClearCurrentQuests()
    {
        save.OnDisable();
        save.questsSave.Clear();
    }
    
    /// <summary>
    /// Adds a QuestSave only for data quests whose ID has none yet, so restored quests keep their
    /// progress and newly defined ones are added alongside.
    /// </summary>
    void CreateQuestsFromData()
    {
        foreach (SoulCounterManagerData.Quest quest in data.quests)
        {
            if(GetQuestSaveFromData(quest) == null) // on verifie si les quêtes ont déjà été créées (par ex si on drop pas la sauvegarde)
                save.questsSave.Add(new QuestSave(quest));
        }
    }

    /// <summary>
    /// Linear search by ID. It returns null when no save exists for that quest.
    /// </summary>
    QuestSave GetQuestSaveFromData(SoulCounterManagerData.Quest questData)
    {
        foreach (var questSave in save.questsSave)
        {
            if (questSave.ID == questData.ID)
                return questSave;
        }

        return null ;
    }
    
    /// <summary>
    /// Order matters here. The old quests are unhooked and the coroutines stopped before the save
    /// is replaced, missing quests are created before OnEnable hooks them, and the counter restarts
    /// only if the loaded state is RUNNING.
    /// </summary>
    public void ApplySavedData()
    {
        ClearCurrentQuests();
        StopAllCoroutines();
        
        // Reset save data or load current saved data
        var saveFromPersistentData = PersistentGameData.instance.GetSoulCounterSave();

        // A null persisted save means a fresh game, so the data-asset defaults are used.
        if (saveFromPersistentData == null)
            save = new Save(data);
        else
            save = new Save(saveFromPersistentData);
        
        CreateQuestsFromData(); // on requete les quêtes

        save.OnEnable();
        // On check if we have to continue counter
        if(save.soulCounterState == EState.RUNNING)
            StartCoroutine(IncreaseCounterCoroutine());
    }
    
    /// <summary>
    /// SoulCounterUI blanks the digits when DISABLED. FROZEN shows the value without growth, and
    /// RUNNING shows it and grows it.
    /// </summary>
    [Serializable]
    public enum EState
    {
        DISABLED, 
        FROZEN,
        RUNNING
    }

    /// <summary>
    /// Serializable state for one game: the counter value, the two bound pairs, the state, and one
    /// QuestSave per quest.
    /// </summary>
    [Serializable]
    public class Save
    {
        public int soulCounterValue;
        public int minIncreasePeriod;
        public int maxIncreasePeriod;

        public int minIncreasePerPeriod;
        public int maxIncreasePerPeriod;

        public EState soulCounterState;
        
        // on attribue a chaque quête sur quelles quêtes elle dépend
        public List<QuestSave> questsSave = new List<QuestSave>();

        public Save(SoulCounterManagerData data)
        {
            // When hasBaseValue is false, the value stays at the int default of 0.
            if(data.hasBaseValue)
                soulCounterValue = data.baseValue;

            minIncreasePeriod = data.baseMinIncreasePeriod;
            maxIncreasePeriod = data.baseMaxIncreasePeriod;

            minIncreasePerPeriod = data.baseMinIncreasePerPeriod;
            maxIncreasePerPeriod = data.baseMaxIncreasePerPeriod;

            // A fresh save starts RUNNING, so the counter grows as soon as ApplySavedData
            // finishes.
            soulCounterState = EState.RUNNING;
            questsSave = new List<QuestSave>();
        }

        public Save(Save save)
        {
            questsSave = new List<QuestSave>();
            minIncreasePeriod = save.minIncreasePeriod;
            maxIncreasePeriod = save.maxIncreasePeriod;
            
            
            minIncreasePerPeriod = save.minIncreasePerPeriod;
            maxIncreasePerPeriod = save.maxIncreasePerPeriod;
            
            soulCounterValue = save.soulCounterValue;
            soulCounterState = save.soulCounterState;
            
            // The quest entries are transferred into the list created above with the
            // CopyToCustomEnumerable helper.
            save.questsSave.CopyToCustomEnumerable(ref questsSave);
        }

        /// <summary>
        /// Forwards to every QuestSave, and each one skips itself while it still waits on other
        /// quests.
        /// </summary>
        public void OnEnable()
        {
            foreach (var quest in questsSave)
            {
                quest.OnEnable();
            }
        }
        public void OnDisable()
        {
            foreach (var quest in questsSave)
            {
                quest.OnDisable();
            }
        }
    }
    
    /// <summary>
    /// Progress of one data quest: its remaining contracts, plus the IDs of the quests that must
    /// finish before those contracts are hooked. The quest is done when its contract list empties.
    /// </summary>
    [Serializable]
    public class QuestSave : ISaveCallbackReceiver
    {
        // Les quetes a faire
        public int ID = -1;
        public bool isCleared;
        /// <summary>
        /// Shrinks as the awaited quests finish. While it holds any ID, OnEnable and OnDisable do
        /// nothing.
        /// </summary>
        public List<int> otherQuestsNeededToFinish = new List<int>(); // si attend autres quetes ensuite execute
        
        public List<QuestContract> quests = new List<QuestContract>();

        bool WaitForOtherQuests => otherQuestsNeededToFinish.Count > 0;
        
        /// <summary>
        /// Contracts are always created, even for a waiting quest, but they are enabled only once
        /// the awaited list is empty.
        /// </summary>
        public QuestSave(SoulCounterManagerData.Quest questData)
        {
            ID = questData.ID;
            
            // Si on attend que d'autres quetes se termine on les save pour plus de facilité ensuite
            if (questData.waitForOtherQuests)
            {
                questData.otherQuestsIds.CopyToCustomEnumerable(ref otherQuestsNeededToFinish);
            }
            
            // Sinon traditionnel : on active les quetes qu'on doit faire
            RecreateQuests(questData.questsToDo);
                
        }
        
        /// <summary>
        /// Enables each contract and registers its finished callback. OnDisable undoes both.
        /// </summary>
        public void OnEnable()
        {
            if(WaitForOtherQuests)
                return;
            
            foreach (var quest in quests)
            {
                quest.OnEnable();
                quest.RegisterOnFinishedListener(OnQuestFullfilled, true);
            }
        }

        public void OnDisable()
        {
            if(WaitForOtherQuests)
                return;
            
            foreach (var quest in quests)
            {
                quest.OnDisable();
                quest.RegisterOnFinishedListener(OnQuestFullfilled, false);
            }
        }
        
        /// <summary>
        /// Save callbacks go straight to every remaining contract, whether or not the quest is
        /// waiting.
        /// </summary>
        public void OnBeforeSave()
        {
            foreach (var quest in quests)
            {
                quest.OnBeforeSave();
            }
        }
        public void OnAfterLoad()
        {
            foreach (var quest in quests)
            {
                quest.OnAfterLoad();
            }
        }
        
        /// <summary>
        /// Unhooks and disables the finished contract before removing it, then checks whether it
        /// was the last one.
        /// </summary>
        void OnQuestFullfilled(QuestContract quest)
        {
            quest.RegisterOnFinishedListener(OnQuestFullfilled, false);
            quest.OnDisable();
            quests.Remove(quest);

            CheckEndQuests();
        }
        
        /// <summary>
        /// Reached only after a contract finishes. An empty list means the manager is told this
        /// quest is done.
        /// </summary>
        void CheckEndQuests()
        {
            if (quests.Count > 0)
                return;

            // notify manager
            SoulCounterManager.singleton.OnQuestDone(this);
        }
        
        public void RecreateQuests(List<QuestContractData> questsToDo)
        {
            foreach (var quest in questsToDo)
            {
                quests.Add(quest.CreateInstance());
            }
        }
        
        

        /// <summary>
        /// List.Remove drops only the first matching ID and ignores an absent one. For example,
        /// when awaiting 3 and 7, finishing 3 leaves 7 waiting, and finishing 7 enables the
        /// contracts created in the constructor.
        /// </summary>
        public void AddDoneQuests(int ID)
        {
            if(!WaitForOtherQuests)
                return;
            
            otherQuestsNeededToFinish.Remove(ID);

            if (!WaitForOtherQuests)
            {
                // on cree et enable les quetes vu qu'on ne dépend plus d'autres quetes
                OnEnable();
            }
        }
    }
}
