/*
 * Tracks which difficulty levels are unlocked, runs the per-run quests of the selected difficulty,
 * and manages an alternative easy mode whose effects scale with a death counter.
 * DifficultySaveData holds the unlock quests for one configured difficulty and marks it unlocked
 * once all of them are fulfilled. The manager listens to run start and end. At run start it builds
 * quests for the current difficulty's non-instant effects. When one of those quests finishes, it
 * runs the effect's actions, or queues the quest GUID (or an easy-mode effect ID) until a player
 * is spawned and playable. ApplySavedData restores every list from PersistentGameData, reconciles
 * the lists with the configured data and re-registers listeners, while EasyModeSave keeps the
 * easy-mode effects, the death counter and an advice quest pair that decides whether easy mode
 * gets suggested.
 */
using I2.Loc;
using Magic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class DifficultySystemManager : SingletonNoEdit<DifficultySystemManager> {

  /// <summary>
  /// Saved unlock state for one difficulty, matched to its configured difficulty only through
  /// dataId (see GetDifficultySave and RemoveDifficultiesNotInData).
  /// </summary>
  [Serializable]
  public class DifficultySaveData : ISaveCallbackReceiver {
    public int dataId;
    public bool isUnlocked;
    public List<QuestContract> unlockQuests = new List<QuestContract>();

    /// <summary>
    /// Creates a fresh instance of each non-null unlock quest; null entries are logged and skipped,
    /// and a difficulty left with no valid unlock quests starts unlocked.
    /// </summary>
    public DifficultySaveData(DifficultySystemData.Difficulty difficulty) {
      dataId = difficulty.ID;
      foreach(var unlockQuest in difficulty.unlockQuests) {
        if (unlockQuest == null) {
          MagicDebug.DebugLogError($"You have a null quest in difficulty {LocalizationManager.GetTermTranslation(difficulty.difficultyTitleTerm)}, ID {difficulty.ID}");
          continue;
        }

        QuestContract quest = unlockQuest.CreateInstance();
        unlockQuests.Add(quest);
      }

      if (unlockQuests.Count == 0)
        isUnlocked = true;
    }

    /// <summary>
    /// Reconciles the saved quests with the configured ones by GUID after a load. Saved quests
    /// whose data is missing or no longer configured are dropped, and configured quests absent from
    /// the save get a new instance. Unlocked difficulties are skipped because their list was
    /// cleared. Example: saved {A,B} with configured {B,C} gives {B,C}, and B keeps its progress.
    /// </summary>
    public void CheckIfQuestsAreCorrect(DifficultySystemData.Difficulty difficultyData) {
      if (isUnlocked || difficultyData == null)
        return;

      // Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
      for(int i = unlockQuests.Count - 1; i >= 0; --i) {
        var saveQuest = unlockQuests[i];
        bool found = false;
        foreach(var dataQuest in difficultyData.unlockQuests) {
          // A saved quest whose Data is null never matches, so it is removed.
          if(saveQuest.Data != null && saveQuest.Data.GetGuid() == dataQuest.GetGuid()) {
            found = true;
            break;
          }
        }

        if (!found)
          unlockQuests.RemoveAt(i);
      }

      // Second pass adds back configured quests that have no saved counterpart.
      foreach(var dataQuest in difficultyData.unlockQuests) {
        bool found = false;
        foreach(var saveQuest in unlockQuests) {
          if(saveQuest.Data != null && saveQuest.Data.GetGuid() == dataQuest.GetGuid()) {
            found = true;
            break;
          }
        }

        if (!found)
          unlockQuests.Add(dataQuest.CreateInstance());
      }
    }

    public void OnBeforeSave() {
      if(unlockQuests != null) {
        for(int i = 0; i < unlockQuests.Count; ++i) {
          unlockQuests[i]?.OnBeforeSave();
        }
      }
    }

    public void OnAfterLoad() {
      if(unlockQuests != null) {
        for(int i = 0; i < unlockQuests.Count; ++i) {
          unlockQuests[i]?.OnAfterLoad();
        }
      }
    }

    /// <summary>
    /// Subscribes to the finish event of every quest, but calls OnEnable only on quests that are
    /// not yet fulfilled, so finished quests keep their state.
    /// </summary>
    public void OnEnable() {
      if (unlockQuests == null)
        return;

      foreach (QuestContract quest in unlockQuests) {
        quest.RegisterOnFinishedListener(OnQuestDone);
        if (!quest.IsFullfilled)
          quest.OnEnable();
      }
    }

    public void OnDisable() {
      if (unlockQuests == null)
        return;

      foreach (QuestContract quest in unlockQuests) {
        if (quest.IsFullfilled)
          return;

        quest.RegisterOnFinishedListener(OnQuestDone, false);
        quest.OnDisable();
      }
    }

    /// <summary>
    /// When all remaining quests are fulfilled, the list is cleared and the difficulty is unlocked.
    /// Otherwise the finished quest stays in the list so its completion is kept.
    /// </summary>
    public void OnQuestDone(QuestContract quest) {
      // Detaches from the finished quest first so it stops reporting progress and calling back.
      quest.OnDisable();
      quest.RegisterOnFinishedListener(OnQuestDone, false);

      if (AreQuestFullfilled()) {
        isUnlocked = true;
        unlockQuests.Clear();
      }
      else {
        return;
      }
    }

    /// <summary>
    /// Treats a null or empty list as fulfilled, which is the state OnQuestDone leaves after
    /// clearing the list.
    /// </summary>
    public bool AreQuestFullfilled() {
      if (unlockQuests == null || unlockQuests.Count == 0)
        return true;

      foreach (QuestContract quest in unlockQuests) {
        if (!quest.IsFullfilled)
          return false;
      }

      return true;
    }
  }

  /// <summary>
  /// Configured difficulties and easy-mode data; every lookup by index or ID goes through it.
  /// </summary>
  public DifficultySystemData data;
  /// <summary>
  /// True while the advice has not been marked shown and no advice quest is pending, which is the
  /// state DisableAdviceQuests(true) leaves behind.
  /// </summary>
  public bool ShouldDisplayEasyModeAdvice => easyModeSave != null && !easyModeSave.hasShowAdvice && easyModeSave.adviceQuest == null;
  /// <summary>
  /// Quests for the current difficulty's non-instant effects during a run; emptied at run start and
  /// at run end.
  /// </summary>
  [HideInInspector] public List<QuestContract> currentDifficultyQuests = new List<QuestContract>();
  /// <summary>
  /// At most one entry per configured difficulty, matched by ID.
  /// </summary>
  [HideInInspector] public List<DifficultySaveData> difficultySaveDatas = new List<DifficultySaveData>();
  [HideInInspector] public EasyModeSave easyModeSave;
  //Quests done, waiting to execute effects
  [HideInInspector] public List<string> nextQuestActionsToExecuteGuids = new List<string>();
  /// <summary>
  /// Easy-mode effect IDs whose quest finished while effects could not run; drained by
  /// ExecuteNextQuestsEffects.
  /// </summary>
  [HideInInspector] public List<int> nextEasyModeEffectsToExecute = new List<int>();

  /// <summary>
  /// Subscribes to run events; OnDestroy removes the same two handlers.
  /// </summary>
  private void Start() {
    DA_GameRunManager.singleton.OnRunStart += OnRunStart;
    DA_GameRunManager.singleton.OnRunEnd += OnRunEnd;
  }

  private void OnDestroy() {
    DA_GameRunManager.singleton.OnRunStart -= OnRunStart;
    DA_GameRunManager.singleton.OnRunEnd -= OnRunEnd;
  }

  /// <summary>
  /// Looks up the save for the difficulty at this index; returns false when no difficulty exists
  /// there.
  /// </summary>
  public bool HasUnlockDifficulty(int index) {
    var diffData = data.GetDifficulty(index);
    if (diffData == null)
      return false;

    var diffSave = GetDifficultySave(diffData);

    return diffSave.isUnlocked;
  }

  /// <summary>
  /// Decrements before checking, so it tests index-1 down to -1 and never index itself.
  /// </summary>
  public bool HasUnlockLowerDiff(int index) {
    int i = index;
    while(i >= 0) {
      --i;
      if (HasUnlockDifficulty(i))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Increments before checking, so it tests index+1 up to difficulties.Count and never index
  /// itself.
  /// </summary>
  public bool HasUnlockHigherDiff(int index) {
    int i = index;
    while(i < data.difficulties.Count) {
      ++i;
      if (HasUnlockDifficulty(i))
        return true;
    }
    return false;
  }

  /// <summary>
  /// Returns the index before the first locked difficulty, for example 2 when 0–2 are unlocked and
  /// 3 is locked. It gives -1 if index 0 is locked and the last index if every difficulty is unlocked.
  /// </summary>
  public int GetLastUnlockDifficulty() {
    for(int i = 0; i < data.difficulties.Count; ++i) {
      if (HasUnlockDifficulty(i) == false)
        return i - 1;
    }
    return data.difficulties.Count - 1;
  }

  /// <summary>
  /// Linear search by ID; returns null for a null difficulty or for one that has no save yet
  /// (CreateDifficultySaveFromData fills those gaps).
  /// </summary>
  public DifficultySaveData GetDifficultySave(DifficultySystemData.Difficulty difficultyData) {
    if (difficultyData == null)
      return null;

    foreach (var saveData in difficultySaveDatas) {
      if (difficultyData.ID == saveData.dataId)
        return saveData;
    }
    return null;
  }

  /// <summary>
  /// Switches between a normal difficulty and easy mode. It undoes the instant effects or easy-mode
  /// effects of the mode being left and records the new choice in PersistentGameData. It then
  /// applies the new mode's instant effects or easy-mode effects and regenerates the curse trees.
  /// </summary>
  public void ChooseDifficulty(DifficultySystemData.Difficulty newDiff, bool isEasyMode) {
    bool sameAsCur = data.GetCurrentDifficulty() == newDiff;
    // Reselecting easy mode while already in easy mode returns early whatever newDiff is; a normal
    // difficulty returns early only when it equals the current one.
    bool wasEasyMode = PersistentGameData.instance.allData.easyModeEnabled;
    // Si le joueur a déjà choisi le bon niveau on fait rien
    if (wasEasyMode && isEasyMode || !wasEasyMode && !isEasyMode && sameAsCur)
      return;

    // Stays null when leaving easy mode; the later !wasEasyMode check keeps it from being read in
    // that case.
    DifficultySystemData.Difficulty curDiff = null;
    // Enleve les effets du niveau actuel
    if (PersistentGameData.instance.allData.easyModeEnabled) {
      easyModeSave.EnableEffects(false);
      easyModeSave.OnEasyModeChoosed(false);
      // Unsubscribing stops easy-mode effect completions from reaching this manager after the
      // switch.
      easyModeSave.OnEffectQuestDone -= OnEasyModeEffectQuestDone;
    }
    else {
      // Only instant effects are undone here; non-instant effects act through the quests built at
      // run start.
      curDiff = data.GetCurrentDifficulty();
      foreach (var curEffect in curDiff.effects) {
        if (curEffect.instantEffect)
          curEffect.onUnselectActions.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
      }
    }

    // Set le nouveau mode
    if(!isEasyMode) {
      PersistentGameData.instance.allData.easyModeEnabled = false;
      // The index is looked up in the configured list, so a difficulty that is not in it gives -1.
      PersistentGameData.instance.allData.currentDifficultyIndex = data.difficulties.IndexOf(newDiff);
    }
    else {
      // currentDifficultyIndex is left unchanged while easy mode is on.
      PersistentGameData.instance.allData.easyModeEnabled = true;
    }

    // Applique les effets suivant le niveau selectionné
    if(isEasyMode) {
      easyModeSave.EnableEffects(true);
      easyModeSave.OnEasyModeChoosed(true);
      easyModeSave.OnEffectQuestDone += OnEasyModeEffectQuestDone;
    }
    else {
      foreach (var effect in newDiff.effects) {
        if (effect.instantEffect)
          effect.actionsToLaunch.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
      }
    }

    SingletonMagic<CursesManager>.singleton.GenerateTrees();

    if(!wasEasyMode)
      LocalizationManager.GetTermTranslation(curDiff.difficultyTitleTerm);
    if(!isEasyMode)
      LocalizationManager.GetTermTranslation(newDiff.difficultyTitleTerm);
  }

  /// <summary>
  /// Drops quests from a previous run, then builds and enables new ones only in normal mode; easy
  /// mode relies on the effect quests of EasyModeSave instead.
  /// </summary>
  private void OnRunStart() {
    ClearCurrentQuests();
    if(!PersistentGameData.instance.allData.easyModeEnabled) {
      CreateCurrentDifficultyQuests(false);
      EnableCurrentDifficultyQuests();
    }
  }

  /// <summary>
  /// Pending effects do not carry over to the next run: the spawn listener and both queues are
  /// cleared together.
  /// </summary>
  private void OnRunEnd() {
    //Clear quests to execute
    if (nextQuestActionsToExecuteGuids.Count > 0 || nextEasyModeEffectsToExecute.Count > 0) {
      DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;
      nextQuestActionsToExecuteGuids.Clear();
      nextEasyModeEffectsToExecute.Clear();
    }

    ClearCurrentQuests();
  }

  /// <summary>
  /// Adds one quest instance per non-instant effect of the current difficulty and skips effects
  /// whose quest GUID is already in the list, so quests restored from a save keep their progress.
  /// </summary>
  private void CreateCurrentDifficultyQuests(bool checkIfExists) {
    foreach(var effect in data.GetCurrentDifficulty().effects) {
      if (effect.instantEffect)
        continue;

      bool exists = false;
      foreach(var effectQuest in currentDifficultyQuests) {
        if(effectQuest.Data != null && effectQuest.Data.GetGuid() ==  effect.questsToFullfill.GetGuid()) {
          exists = true;
          break;
        }
      }

      if (!exists) {
        var quest = effect.questsToFullfill.CreateInstance();
        currentDifficultyQuests.Add(quest);
      }
    }
  }

  /// <summary>
  /// Subscribes and enables every current quest; both callers first run ClearCurrentQuests, which
  /// unsubscribes the old quests.
  /// </summary>
  private void EnableCurrentDifficultyQuests() {
    foreach (var quest in currentDifficultyQuests) {
      quest.RegisterOnFinishedListener(OnQuestFullfilled);
      quest.OnEnable();
    }
  }

  /// <summary>
  /// Adds a save for each configured difficulty that lacks one; each new save starts with fresh
  /// unlock quests.
  /// </summary>
  private void CreateDifficultySaveFromData() {
    foreach(var diffData in data.difficulties) {
      if(GetDifficultySave(diffData) == null) {
        DifficultySaveData saveData = new DifficultySaveData(diffData);
        difficultySaveDatas.Add(saveData);
      }
    }
  }

  /// <summary>
  /// Drops saves whose ID matches no configured difficulty, iterating backwards so removals are
  /// safe.
  /// </summary>
  private void RemoveDifficultiesNotInData() { 
    for(int i = difficultySaveDatas.Count - 1; i >= 0; --i) {
      bool found = false;
      foreach (var diffData in data.difficulties) {
        if(diffData.ID == difficultySaveDatas[i].dataId) {
          found = true;
          break;
        }
      }

      if (!found)
        difficultySaveDatas.RemoveAt(i);
    }
  }

  /// <summary>
  /// Unsubscribes and disables each quest before emptying the list, so removed quests stop calling
  /// OnQuestFullfilled.
  /// </summary>
  private void ClearCurrentQuests() {
    foreach (var quest in currentDifficultyQuests) {
      quest.RegisterOnFinishedListener(OnQuestFullfilled, false);
      quest.OnDisable();
    }
    currentDifficultyQuests.Clear();
  }

  /// <summary>
  /// Effects run only when a player is spawned, no level transition is under way, and the run
  /// manager allows actions.
  /// </summary>
  private bool CanExecuteEffects() {
    return PlayerSpawner.AtLeastOneSpawnedPlayer() &&
      !DALevelManager.Instance.IsInLevelTransition &&
      DA_GameRunManager.singleton.CanExecuteActions;
  }

  /// <summary>
  /// Finds the first non-instant effect whose quest GUID matches the finished quest. Its actions
  /// run now or are queued by GUID. The quest then either restarts through Reset, so the effect can
  /// fire again, or is detached for the rest of the run.
  /// </summary>
  private void OnQuestFullfilled(QuestContract quest) {
    foreach(var effect in data.GetCurrentDifficulty().effects) {
      if(effect.instantEffect == false && effect.questsToFullfill.GetGuid()  == quest.Data.GetGuid()) {

        if (CanExecuteEffects()) {
          effect.actionsToLaunch?.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
        }
        else {
          // An empty queue means no spawn listener is registered yet, so this adds exactly one for
          // any number of queued effects.
          if(nextQuestActionsToExecuteGuids.Count == 0)
            DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;
          nextQuestActionsToExecuteGuids.Add(effect.questsToFullfill.GetGuid());
        }

        if (effect.resetQuestOnFullfilled) {
          quest.Reset();
        }
        else {
          quest.RegisterOnFinishedListener(OnQuestFullfilled, false);
          quest.OnDisable();
        }
        break;
      }
    }
  }

  /// <summary>
  /// Drains the queues, then unsubscribes so that the next deferred effect registers the listener
  /// again.
  /// </summary>
  private void OnPlayerSpawned() {
    ExecuteNextQuestsEffects();
    DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;
  }

  /// <summary>
  /// In easy mode only the easy-mode queue is drained, first in first out, and IDs no longer
  /// configured are dropped without effect. In normal mode each queued GUID runs every matching
  /// non-instant effect of the current difficulty. In each case the other queue is left untouched.
  /// </summary>
  private void ExecuteNextQuestsEffects() {
    if(PersistentGameData.instance.allData.easyModeEnabled) {
      while(nextEasyModeEffectsToExecute.Count > 0) {
        var effectId = nextEasyModeEffectsToExecute[0];
        nextEasyModeEffectsToExecute.RemoveAt(0);

        var effectData = data.easyModeData.GetEffectData(effectId);
        if (effectData != null)
          effectData.GetActions().onEffectActions?.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
      }
      return;
    }

    while (nextQuestActionsToExecuteGuids.Count > 0) {
      var questGuid = nextQuestActionsToExecuteGuids[0];

      foreach(var effect in data.GetCurrentDifficulty().effects) {
        if(effect.instantEffect == false && effect.questsToFullfill.GetGuid()  == questGuid) {
          effect.actionsToLaunch.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
        }
      }

      nextQuestActionsToExecuteGuids.RemoveAt(0);
    }
  }

  /// <summary>
  /// Marks the advice as shown only if it was pending (see EasyModeSave.SetHasShowAdvice).
  /// </summary>
  public void SetShowAdvice() {
    easyModeSave.SetHasShowAdvice();
  }

  /// <summary>
  /// Builds a new easy-mode save from the configured advice quests; with checkUnlockDifficulties
  /// set, the advice is suppressed when any difficulty above index 0 is unlocked.
  /// </summary>
  private void CreateEasyModeFromData(bool checkUnlockDifficulties) {
    easyModeSave = new EasyModeSave(data.easyModeData.adviceQuestTrigger, data.easyModeData.cancelAdviceQuest, checkUnlockDifficulties);
    easyModeSave.OnEnable();
  }

  /// <summary>
  /// Same execute-or-queue pattern as OnQuestFullfilled, keyed by effect ID; unknown IDs are
  /// ignored.
  /// </summary>
  private void OnEasyModeEffectQuestDone(EasyModeSave.Effect effect) {
    var effectData = data.easyModeData.GetEffectData(effect.dataID);
    if (effectData == null)
      return;

    if (CanExecuteEffects()) {
      effectData.GetActions().onEffectActions?.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
    }
    else {
      if (nextEasyModeEffectsToExecute.Count == 0)
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;
      nextEasyModeEffectsToExecute.Add(effect.dataID);
    }
  }

  /// <summary>
  /// Restores state from PersistentGameData in a fixed order. Current quests are detached, the
  /// saved lists are copied in and the difficulty saves are reconciled with the data. The old
  /// easy-mode save is detached and replaced by a copy of the saved one or a new one, then the
  /// listeners are attached again. Only during a run are the difficulty quests rebuilt and pending
  /// effects run or deferred to the next spawn.
  /// </summary>
  public void ApplySavedData() {
    ClearCurrentQuests();
    IReadOnlyCollection<QuestContract> savedQuests = PersistentGameData.instance.GetCurrentDifficultyQuests();
    IReadOnlyCollection<DifficultySaveData> savedDifficulties = PersistentGameData.instance.GetDifficultiesSaved();
    IReadOnlyCollection<string> savedQuestGuids = PersistentGameData.instance.GetDiffQuestsToApplyEffect();
    IReadOnlyCollection<int> savedEasyModeEffects = PersistentGameData.instance.GetEasyModeEffectsIDsToApplyEffect();

    if (savedQuests != null)
      MagicLinq.CopyToCustomEnumerable(savedQuests, ref currentDifficultyQuests);
    if (savedDifficulties != null)
      MagicLinq.CopyToCustomEnumerable(savedDifficulties, ref difficultySaveDatas);
    if (savedQuestGuids != null)
      MagicLinq.CopyToCustomEnumerable(savedQuestGuids, ref nextQuestActionsToExecuteGuids);
    if (savedEasyModeEffects != null)
      MagicLinq.CopyToCustomEnumerable(savedEasyModeEffects, ref nextEasyModeEffectsToExecute);

    // Removal runs before creation, so IDs dropped from the data are purged and newly configured
    // difficulties get a save.
    RemoveDifficultiesNotInData();
    CreateDifficultySaveFromData();

    // The previous easy-mode save is fully detached before it is replaced, so its quests, effects
    // and run-end handler no longer reach this manager.
    if (easyModeSave != null)
      easyModeSave.OnEffectQuestDone -= OnEasyModeEffectQuestDone;
    easyModeSave?.OnDisable();
    easyModeSave?.EnableEffects(false);

    if (PersistentGameData.instance.allData.easyModeSave != null) {
      // Effect.Copy creates new effect quest instances from their data, while the advice quests
      // are copied through QuestContract.Copy.
      easyModeSave = PersistentGameData.instance.allData.easyModeSave.Copy();
      easyModeSave.OnEnable();
    }
    else {
      CreateEasyModeFromData(true);
    }

    // Each difficulty save is reconciled with its data, which a null lookup leaves unchanged, and
    // its unlock quests are registered again.
    foreach (var saveData in difficultySaveDatas) {
      saveData.CheckIfQuestsAreCorrect(data.GetDifficultyFromId(saveData.dataId));
      saveData.OnEnable();
    }

    // Effects are re-enabled without OnEasyModeChoosed, so choose-time actions are not replayed on
    // load.
    if (PersistentGameData.instance.allData.easyModeEnabled) {
      easyModeSave.EnableEffects(true);
      easyModeSave.OnEffectQuestDone += OnEasyModeEffectQuestDone;
    }

    if (DA_GameRunManager.singleton.CurrentState == GameRunManager.EGameRunState.InRun) {
      if (!PersistentGameData.instance.allData.easyModeEnabled) {
        CreateCurrentDifficultyQuests(true);
        EnableCurrentDifficultyQuests();
      }

      // Effects queued in the save run now if possible; otherwise they wait for the next playable
      // spawn.
      if (nextQuestActionsToExecuteGuids.Count > 0 || nextEasyModeEffectsToExecute.Count > 0) {
        if (CanExecuteEffects())
          ExecuteNextQuestsEffects();
        else
          DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;
      }
    }
  }
}

/// <summary>
/// Easy-mode state: one Effect per configured easy-mode effect, a death counter that selects the
/// action tier, and an advice and cancel-advice quest pair.
/// </summary>
[Serializable]
public class EasyModeSave : ISaveCallbackReceiver {
  /// <summary>
  /// Links a configured effect ID to an optional quest; each time that quest finishes, it raises
  /// OnQuestDoneAction and restarts.
  /// </summary>
  [Serializable]
  public class Effect : ISaveCallbackReceiver {
    public int dataID;
    public QuestContract effectQuest;

    /// <summary>
    /// Not serialized, so subscribers are attached again after a load through EnableEffects.
    /// </summary>
    [NonSerialized] public Action<Effect> OnQuestDoneAction;

    public Effect(int id, QuestContractData questData) {
      this.dataID = id;
      effectQuest = questData?.CreateInstance();
    }

    /// <summary>
    /// Copies only the ID and the quest's data; the quest instance is new, so its progress is not
    /// kept.
    /// </summary>
    public Effect Copy() {
      return new Effect(dataID, effectQuest?.Data);
    }

    /// <summary>
    /// Resyncs with the configuration: a quest is created when missing or when the configured
    /// quest's GUID differs, and dropped when the effect has no quest.
    /// </summary>
    public void OnEnable() {
      var data = SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.GetEffectData(dataID);
      if (data.hasQuest) {
        if (effectQuest == null || data.quest.GetGuid() != effectQuest.Data.GetGuid())
          effectQuest = data.quest.CreateInstance();
      }
      else {
        effectQuest = null;
      }

      effectQuest?.RegisterOnFinishedListener(OnQuestDone);
      effectQuest?.OnEnable();
    }

    public void OnDisable() {
      effectQuest?.RegisterOnFinishedListener(OnQuestDone, false);
      effectQuest?.OnDisable();
    }

    /// <summary>
    /// Notifies listeners, then resets the quest so the effect can trigger again.
    /// </summary>
    void OnQuestDone(QuestContract quest) {
      OnQuestDoneAction?.Invoke(this);
      effectQuest.Reset();
    }

    public void OnBeforeSave() {
      effectQuest?.OnBeforeSave();
    }

    public void OnAfterLoad() {
      effectQuest?.OnAfterLoad();
    }
  }
  public List<Effect> currentEffects = new List<Effect>();
  /// <summary>
  /// Index into each effect's eachDeathActions: raised on each failed run in easy mode and reset to
  /// 0 after a success or partial success.
  /// </summary>
  public int currentDeathCounter = 0;
  /// <summary>
  /// Advice is due to be shown; set when the advice quest finishes.
  /// </summary>
  public bool shouldShowAdvice = false;
  /// <summary>
  /// Advice is done or no longer offered; once true, EnableAdviceQuest does nothing.
  /// </summary>
  public bool hasShowAdvice = false;
  public QuestContract adviceQuest;
  public QuestContract cancelAdviceQuest;

  /// <summary>
  /// Relays the quest completion of any effect; DifficultySystemManager subscribes to it while easy
  /// mode is enabled.
  /// </summary>
  public Action<Effect> OnEffectQuestDone;

  /// <summary>
  /// With checkUnlockDifficulties set and any difficulty above index 0 unlocked, no advice quests
  /// are created and the advice counts as shown. Otherwise the advice quests are instantiated from
  /// the data, and null data gives null quests.
  /// </summary>
  public EasyModeSave(QuestContractData adviceQuestData, QuestContractData cancelAdviceQuestdata,bool checkUnlockDifficulties) {
    bool canEvenShowAdvice = true;
    if(checkUnlockDifficulties) {
      if (SingletonNoEdit<DifficultySystemManager>.singleton.HasUnlockHigherDiff(0)) {
        canEvenShowAdvice = false;
      }
    }

    if (canEvenShowAdvice) {
      adviceQuest = adviceQuestData?.CreateInstance();
      cancelAdviceQuest = cancelAdviceQuestdata?.CreateInstance();
    }
    else {
      hasShowAdvice = true;
      shouldShowAdvice = false;
    }
  }

  public EasyModeSave Copy() {
    // Passing false and null data gives a blank save with no advice quests, whose fields are then
    // overwritten from this one.
    EasyModeSave save = new EasyModeSave(null, null, false);

    save.adviceQuest = adviceQuest?.Copy();
    save.cancelAdviceQuest = cancelAdviceQuest?.Copy();

    foreach(var effect in currentEffects) {
      save.currentEffects.Add(effect.Copy());
    }

    save.currentDeathCounter = currentDeathCounter;
    save.shouldShowAdvice = shouldShowAdvice;
    save.hasShowAdvice = hasShowAdvice;

    return save;
  }

  /// <summary>
  /// Only a pending advice is switched to shown; otherwise nothing changes.
  /// </summary>
  public void SetHasShowAdvice() {
    if(shouldShowAdvice) {
      shouldShowAdvice = false;
      hasShowAdvice = true;
    }
  }

  // Delete outdated effects saved
  void DeleteOldEffects() {
    // Backwards loop so removals do not skip entries.
    for (int i = currentEffects.Count - 1; i >= 0; --i) {

      bool found = SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.GetEffectData(currentEffects[i].dataID) != null;
      if (!found)
        currentEffects.RemoveAt(i);
    }
  }

  /// <summary>
  /// Drops effects that are no longer configured, then adds one for every configured effect ID not
  /// present, so saved effects keep their quest instances.
  /// </summary>
  public void CreateEffects() {
    DeleteOldEffects();

    foreach (var effectData in SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.easyModeEffects) {
      bool foundEffect = false;
      foreach (var effect in currentEffects) {
        if(effect.dataID == effectData.ID) {
          foundEffect = true;
          break;
        }
      }
      if(!foundEffect) {
        Effect newEffect = effectData.CreateEffect();
        currentEffects.Add(newEffect);
      }
    }
  }

  public void OnEnable() {
    EnableAdviceQuest(true);

    DA_GameRunManager.singleton.OnRunEnd += OnRunEnd;
  }

  public void OnDisable() {
    EnableAdviceQuest(false);

    DA_GameRunManager.singleton.OnRunEnd -= OnRunEnd;
  }

  /// <summary>
  /// Does nothing once the advice is shown, since by then DisableAdviceQuests has already detached
  /// and nulled the quests, or they were never created.
  /// </summary>
  void EnableAdviceQuest(bool enable) {
    if (hasShowAdvice == false) {

      if (enable) {
        adviceQuest?.OnEnable();
        cancelAdviceQuest?.OnEnable();
      }
      else {
        adviceQuest?.OnDisable();
        cancelAdviceQuest?.OnDisable();
      }

      adviceQuest?.RegisterOnFinishedListener(OnAdviceQuestFinished, enable);
      cancelAdviceQuest?.RegisterOnFinishedListener(OnCancelAdviceQuestFinished, enable);
    }
  }

  /// <summary>
  /// For effects flagged applyEffectOnChoosedActions, runs the current tier's effect actions on
  /// choose and its unchoose actions on leave. Choosing easy mode before the advice appeared
  /// cancels the advice for good.
  /// </summary>
  public void OnEasyModeChoosed(bool choosed) {
    foreach (var effect in currentEffects) {
      var effectData = SingletonNoEdit<DifficultySystemManager>.singleton.data.easyModeData.GetEffectData(effect.dataID);

      if(effectData != null && effectData.applyEffectOnChoosedActions) {
        if(choosed) {
          effectData.GetActions()?.onEffectActions?.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
        }
        else {
          effectData.GetActions()?.onModeUnchoosedActions?.Execute(PlayerSpawner.GetFirstPlayer()?.controller);
        }
      }
    }

    if(choosed && !hasShowAdvice) {
      DisableAdviceQuests(false);
    }
  }

  /// <summary>
  /// Enabling creates missing effects and disables the advice quests, and disabling enables them
  /// again. Each effect's quest and relay are attached or detached together with it.
  /// </summary>
  public void EnableEffects(bool enable) {
    if(enable) {
      CreateEffects();

      // Advice occupe l'ecran
      EnableAdviceQuest(false);
    }
    else {
      EnableAdviceQuest(true);
    }

    foreach(var effect in currentEffects) {
      if(enable) {
        effect.OnEnable();

        effect.OnQuestDoneAction += OnEffectQuest;
      }
      else { 
        effect.OnDisable();
 
        effect.OnQuestDoneAction -= OnEffectQuest;
      }
    }
  }

  void OnEffectQuest(Effect effect) {
    OnEffectQuestDone?.Invoke(effect);
  }

  /// <summary>
  /// A successful or partially successful run resets the counter, and a failed run in easy mode
  /// raises it by one. When the counter changes in easy mode, the old tier's unchoose actions run
  /// before the new tier's effect actions, because GetActions reads the counter. Example: counter 1
  /// and a failed run give 2, so tier 1 is undone and tier 2 applied. Outside easy mode the counter
  /// stays unchanged.
  /// </summary>
  void OnRunEnd() {
    var newDeathCount = currentDeathCounter;
    bool easyModeEnabled = PersistentGameData.instance.allData.easyModeEnabled;
    if (DA_GameRunManager.singleton.HasSucceedRun || DA_GameRunManager.singleton.HasSucceedPartialRun)
      newDeathCount = 0;
    else if (easyModeEnabled)
      ++newDeathCount;

    if(newDeathCount != currentDeathCounter && easyModeEnabled) {
      OnEasyModeChoosed(false);
      currentDeathCounter = newDeathCount;
      OnEasyModeChoosed(true);
    }
  }

  void OnAdviceQuestFinished(QuestContract quest) {
    DisableAdviceQuests(true);
  }

  void OnCancelAdviceQuestFinished(QuestContract quest) {
    DisableAdviceQuests(false);
  }

  /// <summary>
  /// Detaches and drops both advice quests; showAdvice true makes the advice pending, and false
  /// marks it as done for good.
  /// </summary>
  void DisableAdviceQuests(bool showAdvice) {
    adviceQuest?.RegisterOnFinishedListener(OnAdviceQuestFinished, false);
    cancelAdviceQuest?.RegisterOnFinishedListener(OnCancelAdviceQuestFinished, false);
    adviceQuest?.OnDisable();
    cancelAdviceQuest?.OnDisable();

    adviceQuest = null;
    cancelAdviceQuest = null;

    if (showAdvice)
      shouldShowAdvice = true;
    else {
      shouldShowAdvice = false;
      hasShowAdvice = true;
    }
  }

  /// <summary>
  /// Forwards the save callbacks to both advice quests and to every effect.
  /// </summary>
  public void OnBeforeSave() {
    adviceQuest?.OnBeforeSave();
    cancelAdviceQuest?.OnBeforeSave();
    foreach (var effect in currentEffects) {
      effect.OnBeforeSave();
    }
  }

  public void OnAfterLoad() {
    adviceQuest?.OnAfterLoad();
    cancelAdviceQuest?.OnAfterLoad();
    foreach (var effect in currentEffects) {
      effect.OnAfterLoad();
    }
  }
}
