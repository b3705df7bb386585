/*
 * Holds the configuration for easy mode: localized texts, the advice and cancel-advice quest data,
 * and a list of effects. Each effect has an ID, an optional quest and one Actions entry per
 * death-count tier. EffectData selects its tier from the manager's current death counter and
 * builds EasyModeSave.Effect instances, while lookups by ID go through GetEffectData.
 */
using I2.Loc;
using Magic.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyModeDifficultyData : GameData {
  [Serializable]
  public class EffectData {
    /// <summary>
    /// Matched against EasyModeSave.Effect.dataID; -1 by default.
    /// </summary>
    public int ID = -1;
    public bool hasQuest = false;
    public QuestContractData quest;
    public bool applyEffectOnChoosedActions = false;
    [Space]
    public List<Actions> eachDeathActions = new List<Actions>();
    [I2Term]
    public string descriptionTerm;

    public EasyModeSave.Effect CreateEffect() {
      return new EasyModeSave.Effect(ID, quest);
    }

    /// <summary>
    /// Clamps the death counter to the last tier, so more deaths than tiers keep using the last
    /// one. Example: 3 tiers and counter 5 give index 2.
    /// </summary>
    public Actions GetActions() {
      var index = Mathf.Clamp(SingletonNoEdit<DifficultySystemManager>.singleton.easyModeSave.currentDeathCounter, 0, eachDeathActions.Count - 1);
      return eachDeathActions[index];
    }

    /// <summary>
    /// Fills values from the current tier's effect actions and formats the translated description
    /// with them; a missing translation returns null.
    /// </summary>
    public string GetDescription(ref List<string> values) {
      var index = Mathf.Clamp(SingletonNoEdit<DifficultySystemManager>.singleton.easyModeSave.currentDeathCounter, 0, eachDeathActions.Count - 1);
      if (index > eachDeathActions.Count)
        return "";

      string desc = LocalizationManager.GetTermTranslation(descriptionTerm);
      values.Clear();
      eachDeathActions[index].FillValuesAsString(ref values);
      if (desc == null)
        return null;
      return string.Format(desc, values.ToArray());
    }
  }
  [Serializable]
  public class Actions {
    public List<GameAction> onEffectActions = new List<GameAction>();
    public List<GameAction> onModeUnchoosedActions = new List<GameAction>();

    public void FillValuesAsString(ref List<string> values) {
      onEffectActions?.FillGameActionValues(ref values);
    }
  }
  [I2Term]
  public string title;
  [I2Term]
  public string desc;
  [I2Term]
  public string statisticsPanelEasy;
  public QuestContractData adviceQuestTrigger;
  public QuestContractData cancelAdviceQuest;
  public List<EffectData> easyModeEffects = new List<EffectData>();

  /// <summary>
  /// Linear search; returns the first effect with the ID, or null.
  /// </summary>
  public EffectData GetEffectData(int dataID) {
    foreach(var effect in easyModeEffects) {
      if (effect.ID == dataID)
        return effect;
    }
    return null;
  }
}
