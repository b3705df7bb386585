/*
 * Serializable state for one level-unlock quest. It is built from an UnlockLevelQuestData, which
 * supplies a fresh quest instance, and starts as IN_PROGRESS. Start and Stop only hook or unhook
 * the quest while it is in progress. When the quest finishes, the state becomes SUCCESS if the
 * data wants the quest completed and FAILED if not. After that, no method changes the state again.
 * The data reference is saved as a savable ID and looked up again on load.
 */
using Magic.Gameplay;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class UnlockLevelQuest : ISaveCallbackReceiver
{
    [System.Serializable]
    public enum EState
    {
        IN_PROGRESS,
        SUCCESS,
        FAILED,
    }

    [SerializeField]
    protected string associatedLevelName;

    public EState CurrenteState => currentState;
    public string AssociatedLevelName { get => associatedLevelName; set => associatedLevelName = value; }

    [SerializeField]
    protected QuestContract questContract;

    [SerializeField]
    private EState currentState;

    /// <summary>
    /// Not serialized. OnAfterLoad restores it from save_data.
    /// </summary>
    [System.NonSerialized]
    public UnlockLevelQuestData data;
    [SerializeField]
    private string save_data;

    public UnlockLevelQuest(UnlockLevelQuestData data)
    {
        this.data = data;
        questContract = this.data.QuestContract.CreateInstance();
        currentState = EState.IN_PROGRESS;
    }

    public void Start()
    {
        if (currentState != EState.IN_PROGRESS)
        {
            return;
        }
        questContract?.RegisterOnFinishedListener(OnQuestFinished);
        questContract?.OnEnable();
    }

    public void Stop()
    {
        if (currentState != EState.IN_PROGRESS)
        {
            return;
        }
        questContract?.RegisterOnFinishedListener(OnQuestFinished, false);
        questContract?.OnDisable();
    }

    private void OnQuestFinished(QuestContract quest)
    {
        // Stop runs while the state is still IN_PROGRESS. After the change its guard would return
        // early and leave the quest hooked and enabled.
        Stop();
        if (data.ShouldCompleteQuest)
        {
            OnSuccess();
        }
        else
        {
            OnFailure();
        }
    }

    /// <summary>
    /// The guard keeps the state change one-way, from IN_PROGRESS only.
    /// </summary>
    private void OnSuccess()
    {
        if (CurrenteState != EState.IN_PROGRESS)
        {
            return;
        }
        ChangeState(EState.SUCCESS);
    }

    private void OnFailure()
    {
        if (CurrenteState != EState.IN_PROGRESS)
        {
            return;
        }
        ChangeState(EState.FAILED);
    }

    private void ChangeState(EState newState)
    {
        currentState = newState;
    }

    public void OnBeforeSave()
    {
        // Stores the data as an ID from the save database, because the data field itself is not
        // serialized.
        save_data = ScriptableSaveDatabase.Instance.GetSavableIDFromScriptable(typeof(UnlockLevelQuestData), data);
        questContract?.OnBeforeSave();
    }

    public void OnAfterLoad()
    {
        data = (UnlockLevelQuestData)ScriptableSaveDatabase.Instance.GetScriptableReferenceFromSavableID(typeof(UnlockLevelQuestData), save_data);
        questContract?.OnAfterLoad();
    }
}
