/*
 * Keeps the saved runtime state of a basic spot: live instances of its gate quests and stop
 * quests, plus its spawn flags. Finished quests remove themselves through listeners registered in
 * OnEnable and dropped in OnDisable. An emptied gate list opens spawning, and an emptied stop list
 * ends repeat spawning. The save hooks run the base class first, then forward to each quest.
 */
using System.Collections.Generic;

[System.Serializable]
public class BasicObjectSpotSave : NPCSpotSave
{
    public new BasicObjectSpotData Data => base.Data as BasicObjectSpotData;
    public bool alreadySpawned = false;
    public List<QuestContract> quests = new List<QuestContract>();

    public List<QuestContract> questsToStop = new List<QuestContract>();
    public bool questsStopCompleted = false;

    #region Constructors

    /// <summary>
    /// The base constructor has already stored the data, so Data is usable here. Each quest data
    /// yields a fresh contract instance.
    /// </summary>
    public BasicObjectSpotSave(ObjectSpotData data) : base(data)
    {
        foreach (QuestContractData questData in Data.questsToDo)
            quests.Add(questData.CreateInstance());
        
        foreach (QuestContractData questData in Data.questsToStop)
            questsToStop.Add(questData.CreateInstance());
    }

    #endregion

    #region Methods

    /// <summary>
    /// Needs every gate quest finished. A one-time spot then spawns until it has spawned once; a
    /// repeating spot spawns until its stop quests have been completed.
    /// </summary>
    public bool CanSpawnObject() => quests.Count == 0 && ((!Data.spawnOneTime && !questsStopCompleted) || (Data.spawnOneTime && !alreadySpawned));

    /// <summary>
    /// CanSpawnObject reads this flag only for one-time spots; a repeating spot is limited by
    /// questsStopCompleted instead.
    /// </summary>
    public void ConsumeSpawn()
    {
        alreadySpawned = true;
    }

    #endregion

    #region Callbacks

    public override void OnEnable()
    {
        base.OnEnable();

        foreach (QuestContract quest in quests)
        {
            quest.OnEnable();
            quest.RegisterOnFinishedListener(OnQuestFullfilled, true);
        }

        // A null list is rebuilt from the data with fresh contracts before any listeners are
        // attached.
        if (questsToStop == null)
        {
            questsToStop = new List<QuestContract>();
            foreach (QuestContractData questData in Data.questsToStop)
                questsToStop.Add(questData.CreateInstance());
        }
        
        foreach (QuestContract quest in questsToStop)
        {
            quest.OnEnable();
            quest.RegisterOnFinishedListener(OnStopQuestFullfilled, true);
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        foreach (QuestContract quest in quests)
        {
            quest.OnDisable();
            quest.RegisterOnFinishedListener(OnQuestFullfilled, false);
        }

        foreach (QuestContract quest in questsToStop)
        {
            quest.OnDisable();
            quest.RegisterOnFinishedListener(OnStopQuestFullfilled, false);
        }
    }

    #endregion

    #region ISaveCallbackReciever implementation

    /// <summary>
    /// Under AND every quest must finish, so with three gate quests it takes three calls to empty
    /// the list. Under OR the first finished quest disables and clears the rest, so Count drops to
    /// 0 at once and CanSpawnObject's gate opens.
    /// </summary>
    public void OnQuestFullfilled(QuestContract quest)
    {
        quest.OnDisable();
        quests.Remove(quest);

        if (Data.questsBehavior == ObjectSpotData.EBehavior.OR)
        {
            foreach (QuestContract questContract in quests)
                questContract.OnDisable();
            quests.Clear();
        }
    }

    public void OnStopQuestFullfilled(QuestContract quest)
    {
        quest.OnDisable();
        questsToStop.Remove(quest);

        if (Data.questsToStopBehavior == ObjectSpotData.EBehavior.OR)
        {
            foreach (QuestContract questContract in questsToStop)
                questContract.OnDisable();
            questsToStop.Clear();
        }

        // This is reached after the last AND quest or the first OR quest. If the data lists no
        // stop quests, this callback never fires and a repeating spot never stops.
        if (questsToStop.Count == 0)
            questsStopCompleted = true;
    }

    public override void OnAfterLoad()
    {
        base.OnAfterLoad();

        foreach (QuestContract quest in quests)
            quest.OnAfterLoad();

        if (questsToStop != null)
        {
            foreach (QuestContract quest in questsToStop)
                quest.OnAfterLoad();
        }
    }

    public override void OnBeforeSave()
    {
        base.OnBeforeSave();

        foreach (QuestContract quest in quests)
            quest.OnBeforeSave();

        if (questsToStop != null)
        {
            foreach (QuestContract quest in questsToStop)
                quest.OnBeforeSave();
        }
    }

    #endregion
}
