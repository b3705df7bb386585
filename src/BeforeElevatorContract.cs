/*
 * Tracks one contract offered before the elevator. It builds quest instances from its data asset,
 * applies the selected instant effects, and settles once into SUCCESS or FAILED, notifying
 * registered listeners on every state change. Callers choose effects with SelectEffects, apply the
 * begin effects once, and toggle OnEnable/OnDisable so that quest completion reaches
 * OnQuestFinished while the contract is still in progress. Quest effects land either when the
 * contract is taken or later on the outcome chosen by ApplyOnSuccess, through a coroutine that
 * waits for the pause menu. Asset references are not serialized directly: OnBeforeSave and
 * OnAfterLoad swap them for save-database IDs.
 */
using CYVATRA.MagicSaveSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using Magic.Gameplay;
using Magic;
using Magic.Helpers;
using Magic.Gameplay.MapSystem;
using I2.Loc;
using Magic.UI;

[Serializable]
public class BeforeElevatorContract : ISaveCallbackReceiver
{
    public enum EState
    {
        IN_PROGRESS,
        SUCCESS,
        FAILED
    }

    public delegate void OnContractResult(BeforeElevatorContract contract, EState restult);

    /// <summary>
    /// data and both effect fields are NonSerialized; they survive saving only through the save_*
    /// IDs written in OnBeforeSave and resolved in OnAfterLoad.
    /// </summary>
    [NonSerialized]
    protected BeforeElevatorContractData data;
    [NonSerialized]
    private InstantEffectData beginEffectData;
    [NonSerialized]
    private InstantEffectData questEffectData;
    [SerializeField]
    protected QuestContract questContract;
    [SerializeField]
    protected QuestContract beforeEventQuest;
    /// <summary>
    /// Listeners are not saved, so they must be registered again after a load.
    /// </summary>
    [NonSerialized]
    protected OnContractResult resultListeners;
    
    /// <summary>
    /// Serialized so that a loaded contract does not apply its begin effects a second time.
    /// </summary>
    [SerializeField]
    private bool beginEffectsApplied = false;

    [SerializeField]
    private EState currentState = EState.IN_PROGRESS;

    public EState CurrenteState => currentState;
    public BeforeElevatorContractData Data => data;
    public InstantEffectData BeginEffectData => beginEffectData;
    public InstantEffectData QuestEffectData => questEffectData;
    public QuestContract QuestContract => questContract;
    public QuestContract BeforeEventQuest => beforeEventQuest;

    public string QuestDescription => LocalizationManager.GetTermTranslation(data.ContractLocKey);

    public BeforeElevatorContract(BeforeElevatorContractData data)
    {
        this.data = data;

        if (data.HasQuest)
        {
            questContract = data.QuestContract.CreateInstance();
        }

        if (data.HasBeforeEventQuest)
        {
            beforeEventQuest = data.BeforeEventQuest.CreateInstance();
        }

        beginEffectsApplied = false;
        currentState = EState.IN_PROGRESS;
    }

    /// <summary>
    /// The constructor starts a fresh IN_PROGRESS contract with new quest instances from data. The
    /// initializer then replaces those quests with copies of the current ones and reuses the
    /// already selected effects. currentState and beginEffectsApplied keep their constructor
    /// values.
    /// </summary>
    public BeforeElevatorContract Copy()
    {
        return new BeforeElevatorContract(data)
        {
            questContract = questContract?.Copy(),
            beforeEventQuest = beforeEventQuest?.Copy(),
            beginEffectData = beginEffectData,
            questEffectData = questEffectData,
        };
    }

    public void SelectEffects()
    {
        // Fills both effect fields by reference. On a new contract, run it before
        // ApplyBeginEffects, because the constructor leaves both effects unset.
        data.Effects.SelectEffects(ref beginEffectData, ref questEffectData);
    }

    public void RegisterOnResult(OnContractResult onResultCallback, bool register)
    {
        MagicDelegate.RegisterDelegate(ref resultListeners, onResultCallback, register);
    }

    public void ApplyBeginEffects()
    {
        // Guarded so that repeated calls apply the begin effects only once per contract.
        if (!beginEffectsApplied)
        {
            beginEffectData?.Apply(PlayerSpawner.GetFirstPlayer()?.controller);

            // When quest effects are meant to fire on take, or there is no quest effect at all,
            // the contract is settled as SUCCESS right away. OnSuccess and OnFailure then ignore
            // any later quest result.
            if (data.Effects.ApplyQuestEffectsOnTake || QuestEffectData == null)
            {
                questEffectData?.Apply(PlayerSpawner.GetFirstPlayer()?.controller);
                ChangeState(EState.SUCCESS);
            }
            beginEffectsApplied = true;
        }
    }

    public void OnEnable()
    {
        // A settled contract does not subscribe, so a finished quest can no longer change the
        // outcome.
        if (currentState != EState.IN_PROGRESS)
            return;

        questContract?.RegisterOnFinishedListener(OnQuestFinished, true);
        beforeEventQuest?.RegisterOnFinishedListener(OnQuestFinished, true);
        questContract?.OnEnable();
        beforeEventQuest?.OnEnable();
    }

    public void OnDisable()
    {
        if (currentState != EState.IN_PROGRESS)
            return;

        questContract?.RegisterOnFinishedListener(OnQuestFinished, false);
        beforeEventQuest?.RegisterOnFinishedListener(OnQuestFinished, false);
        questContract?.OnDisable();
        beforeEventQuest?.OnDisable();
    }

    private void OnQuestFinished(QuestContract quest)
    {
        // With ShouldCompleteQuest true, finishing the main quest is success and finishing
        // beforeEventQuest is failure. With it false the roles swap; for example, beforeEventQuest
        // finishing then counts as success.
        if(quest == questContract)
        {
            // OnDisable runs while the state is still IN_PROGRESS. After ChangeState, its guard
            // would return early and leave the quest listeners registered.
            OnDisable();
            if (data.ShouldCompleteQuest)
            {
                OnSuccess();
            }
            else
            {
                OnFailure();
            }
        }
        else if(quest == beforeEventQuest)
        {
            OnDisable();
            if (data.ShouldCompleteQuest)
            {
                OnFailure();
            }
            else
            {
                OnSuccess();
            }
        }
    }

    private void OnSuccess()
    {
        // Only the first outcome counts; later calls leave the state and the effects untouched.
        if(CurrenteState != EState.IN_PROGRESS)
        {
            return;
        }
        ChangeState(EState.SUCCESS);
        // Quest effects go with success only when ApplyOnSuccess is set, and never here if they
        // were already applied on take.
        if (data.Effects.ApplyOnSuccess && !data.Effects.ApplyQuestEffectsOnTake)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(ApplyQuestEffectsWhenItsPossible());
        }
        SingletonNoEdit<WorkerGuideInsightManager>.singleton.OnBeforeElevatorQuestFinished(this);
    }

    private void OnFailure()
    {
        if (CurrenteState != EState.IN_PROGRESS)
        {
            return;
        }
        ChangeState(EState.FAILED);
        // Mirror of OnSuccess: quest effects go with failure when ApplyOnSuccess is false.
        if (!data.Effects.ApplyOnSuccess && !data.Effects.ApplyQuestEffectsOnTake)
        {
            SingletonMagic<CoroutineHandler>.singleton.StartCoroutine(ApplyQuestEffectsWhenItsPossible());
        }
        SingletonNoEdit<WorkerGuideInsightManager>.singleton.OnBeforeElevatorQuestFinished(this);
    }

    private IEnumerator ApplyQuestEffectsWhenItsPossible()
    {
        // Waiting some time for others effects to get applied
        yield return null;
        // After one frame, polls every frame while a PauseMenu module exists and reports it cannot
        // update. Without that module, the effect applies right away.
        PauseMenu pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;

        while (pauseMenu != null && !pauseMenu.CanUpdate())
        {
            yield return null;
        }

        questEffectData.Apply(PlayerSpawner.GetFirstPlayer()?.controller, false);
    }

    /// <summary>
    /// Every state change notifies listeners with the new state, including the immediate SUCCESS
    /// from ApplyBeginEffects.
    /// </summary>
    private void ChangeState(EState newState)
    {
        currentState = newState;
        DispatchListeners(currentState);
    }

    private void DispatchListeners(EState result)
    {
        resultListeners?.Invoke(this, result);
    }

    public void OnBeforeSave()
    {
        // Stores each asset as an ID from ScriptableSaveDatabase, then forwards the save hook to
        // the quests, which are serialized as fields.
        save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(BeforeElevatorContractData), data);
        save_beginEffectdata = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(InstantEffectData), beginEffectData);
        save_questEffectdata = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(InstantEffectData), questEffectData);
        questContract?.OnBeforeSave();
        beforeEventQuest?.OnBeforeSave();
    }

    public void OnAfterLoad()
    {
        // Mirrors OnBeforeSave. The quest instances come back through normal serialization and
        // only need their own load hook.
        data = (BeforeElevatorContractData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(BeforeElevatorContractData), save_data);
        beginEffectData = (InstantEffectData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(InstantEffectData), save_beginEffectdata);
        questEffectData = (InstantEffectData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(InstantEffectData), save_questEffectdata);
        questContract?.OnAfterLoad();
        beforeEventQuest?.OnAfterLoad();
    }

    /// <summary>
    /// Empty until the first OnBeforeSave fills them.
    /// </summary>
    [SerializeField]
    private string save_data = "";
    [SerializeField]
    private string save_beginEffectdata = "";
    [SerializeField]
    private string save_questEffectdata = "";
}
