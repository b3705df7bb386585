/*
 * Base for tracking one weapon group's drop odds across runs. It counts runs since the last drop
 * and keeps weight modifiers on the random lists named by the subclass's tag. A drop removes
 * until-drop modifiers and may add a timed one. Each run end counts down timed modifiers and, if
 * nothing dropped, may add one from the no-drop table. Modifiers are serialized by value; their
 * GlobalDataModifier objects exist only at runtime and must be rebuilt with
 * CreateAndRegisterModifiers after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class WeaponOddsModelerSave : ISaveCallbackReceiver
{
    [SerializeField] protected int nbRunSinceDropped;
    [SerializeField] protected bool droppedCurrentRun;

    [SerializeField]
    private List<Modifier> modifiers;

    public WeaponOddsModelerSave()
    {
        modifiers = new List<Modifier>();
        nbRunSinceDropped = 0;
        droppedCurrentRun = false;
    }

    protected void AddModifier(Modifier modifier)
    {
        // The runtime modifier is registered before the entry is tracked; RemoveModifier
        // unregisters and then untracks.
        modifier.CreateAndAddModifier();
        modifiers.Add(modifier);
    }

    protected void RemoveModifier(Modifier modifier)
    {
        modifier.UnregisterAndDestroyModifier();
        modifiers.Remove(modifier);
    }

    protected void DecreaseRunOnModifiers()
    {
        // Iterates backward because entries are removed from the list during the loop.
        for (int i = modifiers.Count - 1; i >= 0; i--)
        {
            modifiers[i].nbRunToDisappear--;
            if (modifiers[i].nbRunToDisappear <= 0)
            {
                RemoveModifier(modifiers[i]);
            }
        }
    }

    protected void RemoveUntilDropModifiers()
    {
        for (int i = modifiers.Count - 1; i >= 0; i--)
        {
            if (modifiers[i].disappearOnDrop)
            {
                RemoveModifier(modifiers[i]);
            }
        }
    }

    public void CreateAndRegisterModifiers()
    {
        foreach (Modifier modifier in modifiers)
        {
            modifier.CreateAndAddModifier();
        }
    }

    public void ClearAndUnregister()
    {
        foreach (Modifier modifier in modifiers)
        {
            modifier.UnregisterAndDestroyModifier();
        }
        modifiers.Clear();
    }

    public void OnRunStart()
    {
        droppedCurrentRun = false;
    }

    public void OnRunEnd(WeaponOddsModelerData weaponOddsData)
    {
        // Timed modifiers count down first, then the no-drop check may add a new modifier.
        DecreaseRunOnModifiers();
        CheckIfShouldUntilDropModifier(weaponOddsData);
    }

    void CheckIfShouldUntilDropModifier(WeaponOddsModelerData weaponOddsData)
    {
        // A run with a drop changes nothing here; OnWeaponDropped already reset the count to 0.
        if (droppedCurrentRun)
        {
            return;
        }

        nbRunSinceDropped++;
        droppedCurrentRun = false;

        List<WeaponOddsModelerData.ModifyByNoRunDrop> checkIfMustModifyWeightByRun = GetModifyWeightOnNoDrop(weaponOddsData);
        if(checkIfMustModifyWeightByRun == null)
        {
            return;
        }

        WeaponOddsModelerData.ModifyByNoRunDrop runModifyDrop = null;
        foreach (WeaponOddsModelerData.ModifyByNoRunDrop modifyData in checkIfMustModifyWeightByRun)
        {
            // Example: after the third run in a row without a drop, nbRunSinceDropped is 3, so
            // entries with runNumber 2 or 3 match; if several match, the last one in the list
            // wins.
            if (nbRunSinceDropped - 1 <= modifyData.runNumber && modifyData.runNumber <= nbRunSinceDropped)
            {
                runModifyDrop = modifyData;
            }
        }

        string variableModifier = GetVariableTagModifier(weaponOddsData);
        // No matching entry, or no usable tag, means no modifier is added.
        if(runModifyDrop == null || string.IsNullOrWhiteSpace(variableModifier) || string.IsNullOrEmpty(variableModifier))
        {
            return;
        }

        // Created with disappearOnDrop set and -1 runs, so the next OnWeaponDropped removes it.
        Modifier modifier = new Modifier(true, -1, runModifyDrop.modifyWeightValue, variableModifier);
        AddModifier(modifier);
    }

    public void OnWeaponDropped(WeaponOddsModelerData weaponOddsData)
    {
        // The streak restarts at 0 and until-drop modifiers are cleared before the on-drop
        // modifier is added.
        nbRunSinceDropped = 0;
        droppedCurrentRun = true;
        RemoveUntilDropModifiers();

        AddOnDropModifier(weaponOddsData);
    }

    void AddOnDropModifier(WeaponOddsModelerData weaponOddsData)
    {
        string variableModifier = GetVariableTagModifier(weaponOddsData);
        if (string.IsNullOrWhiteSpace(variableModifier) || string.IsNullOrEmpty(variableModifier))
        {
            return;
        }

        (float oddsModifier, int runDuration) = GetOnDropModifyValueAndRunDuration(weaponOddsData);
        // A zero weight change would have no effect, so no modifier is created.
        if (oddsModifier == 0)
        {
            return;
        }

        // Timed modifier counted in run ends: with the default 2, the first run end leaves 1 and
        // the second reaches 0 and removes it.
        Modifier modifier = new Modifier(false, runDuration, oddsModifier, variableModifier);
        AddModifier(modifier);
    }

    public virtual void OnAfterLoad()
    {
    }

    public virtual void OnBeforeSave()
    {
    }

    public abstract string GetVariableTagModifier(WeaponOddsModelerData weaponOddsData);
    public abstract (float oddsModifier, int runDuration) GetOnDropModifyValueAndRunDuration(WeaponOddsModelerData weaponOddsData);
    public abstract List<WeaponOddsModelerData.ModifyByNoRunDrop> GetModifyWeightOnNoDrop(WeaponOddsModelerData weaponOddsData);

    [Serializable]
    public class Modifier
    {
        /// <summary>
        /// Runtime object only; rebuilt by CreateAndAddModifier and never saved.
        /// </summary>
        [NonSerialized]
        public GlobalDataModifier modifier;

        [SerializeField] public bool disappearOnDrop;
        [SerializeField] public int nbRunToDisappear;
        [SerializeField] float totalOddsModification;
        [SerializeField] string randomListTag;

        public Modifier(bool disappearOnDrop, int nbRunToDisappear, float oddsModifcation, string randomListTag)
        {
            this.disappearOnDrop = disappearOnDrop;
            this.nbRunToDisappear = nbRunToDisappear;
            this.totalOddsModification = oddsModifcation;
            this.randomListTag = randomListTag;
        }

        ~Modifier()
        {
            UnregisterAndDestroyModifier();
        }

        public void CreateAndAddModifier()
        {
            // Builds a temporary GlobalDataModifier with no variable modifiers and a single
            // random-list modifier that changes the weight of lists tagged randomListTag by
            // totalOddsModification.
            modifier = ScriptableObject.CreateInstance<GlobalDataModifier>();
            modifier.modifiers = new List<GlobalDataModifier.VariableModifier>(0);
            GlobalDataModifier.RandomListModifier rlModifier = new GlobalDataModifier.RandomListModifier();
            rlModifier.changeWeight = true;
            rlModifier.weightChangeParameters = new GlobalDataModifier.FloatVariableOperation();
            rlModifier.weightChangeParameters.value = totalOddsModification;
            rlModifier.randomListTagFilter.Add(randomListTag);
            modifier.randomListModifiers = new List<GlobalDataModifier.RandomListModifier>(1);
            modifier.randomListModifiers.Add(rlModifier);
            modifier.isRuntimeTemporary = true;
            // Example names: tag X with 2 runs and no until-drop gives TEMP_RM_WpOdds_X_R2; tag X
            // with -1 runs and until-drop gives TEMP_RM_WpOdds_X_UntilDrop.
            modifier.name = $"TEMP_RM_WpOdds_{randomListTag}" + (nbRunToDisappear > -1? $"_R{nbRunToDisappear}": "") + (disappearOnDrop ? "_UntilDrop" : "");

            //Register RandomListModifier
            SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(modifier);
        }

        public void UnregisterAndDestroyModifier()
        {
            // Returns when the runtime modifier was never created or was already removed, so a
            // second call does nothing.
            if (modifier == null) return;

            //Unregister RandomListModifier
            SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(modifier, false);
            UnityEngine.Object.Destroy(modifier);
            modifier = null;
        }
    }
}
