/*
 * Settings for a level-unlock quest: the unlock type, the quest template, and whether that quest
 * counts as success when finished. It also builds UnlockLevelQuest instances and exposes a stored
 * guid for the save database.
 */
using Magic.Gameplay;
using Magic.Progression;
using Sirenix.OdinInspector;
using UnityEngine;

public class UnlockLevelQuestData : GameData, IDatabaseSaved
{
    public enum UnlockType
    {
        Quest,
        FinishGame
    }

    [SerializeField]
    private UnlockType unlockType;

    /// <summary>
    /// Read by UnlockLevelQuest when the quest finishes. True leads to SUCCESS and false leads to
    /// FAILED.
    /// </summary>
    [SerializeField]
    private bool shouldCompleteQuest;

    [SerializeField]
    private QuestContractData questContract;

    [HideInInspector]
    [SerializeField]
    private string guid;

    public QuestContractData QuestContract => questContract;
    public bool ShouldCompleteQuest => shouldCompleteQuest;

    /// <summary>
    /// Each call returns a new state object with its own quest instance.
    /// </summary>
    public UnlockLevelQuest CreateInstance()
    {
        return new UnlockLevelQuest(this);
    }

    public string GetGuid()
    {
        return guid;
    }
}
