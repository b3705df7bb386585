/*
 * Runtime state of one scenario run built from a RunScenarioData asset: which forced weapon comes
 * next, which forced curses were already proposed, and how many sub-levels were cleared toward
 * success. The asset itself is not serialized. OnBeforeSave stores its savable ID from the
 * scriptable save database, and OnAfterLoad resolves that ID back, so a loaded instance has no
 * Data until OnAfterLoad runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RunScenario : ISaveCallbackReceiver
{
    [NonSerialized]
    private RunScenarioData data;

    [SerializeField]
    private string save_data;

    [SerializeField]
    private int currentForcedWeaponIndex;
    [SerializeField]
    private List<string> proposedCursesIds = new List<string>();

    [SerializeField]
    private int nbSubLevelCleared;
    [SerializeField]
    private bool isSuccessfulled;
    public RunScenarioData Data => data;
    /// <summary>
    /// True while the index has not passed the end of the asset's forced weapon list; reading it
    /// needs data to be set.
    /// </summary>
    public bool HasWeaponToForce => currentForcedWeaponIndex < data.forcedWeaponFlag.Count;
    public bool IsSuccessfulled => isSuccessfulled;

    public RunScenario(RunScenarioData runScenarioData)
    {
        data = runScenarioData;
    }

    /// <summary>
    /// proposedCursesIds is carried over as a separate list, so the copy keeps the curses already marked as proposed.
    /// </summary>
    public RunScenario Copy()
    {
        return new RunScenario(data) { currentForcedWeaponIndex = currentForcedWeaponIndex, proposedCursesIds = proposedCursesIds == null ? new List<string>() : new List<string>(proposedCursesIds), nbSubLevelCleared = nbSubLevelCleared, isSuccessfulled = isSuccessfulled };
    }

    public string GetNextForcedWeaponCategory()
    {
        if (!HasWeaponToForce)
        {
            return null;
        }

        return data.forcedWeaponFlag[currentForcedWeaponIndex].GetCategory;
    }
    /// <summary>
    /// Returns the weapon at the current index and, when increaseIndex is true, advances so the
    /// next call returns the following one; GetNextForcedWeaponCategory only peeks without
    /// advancing.
    /// </summary>
    public Flag GetNextForcedWeaponAndIncreaseCurrentIndex(bool increaseIndex)
    {
        if (!HasWeaponToForce)
        {
            return null;
        }

        Flag nextWeapon = data.forcedWeaponFlag[currentForcedWeaponIndex];

        if (increaseIndex)
        {
            currentForcedWeaponIndex++;
        }

        return nextWeapon;
    }

    public void FillNextForcedCurses(int branchIndex, int curseLevel, bool setAsProposed, ref List<CursesList.CurseDescriptor> forcedCurses)
    {
        if(proposedCursesIds == null)
        {
            proposedCursesIds = new List<string>();
        }

        // Passing the proposed IDs makes the asset skip curses proposed earlier. When
        // setAsProposed is true, every descriptor now in forcedCurses is recorded, including any
        // the caller had put there before the call.
        data.FillForcedCurseForBranchIndexAndRank(branchIndex, curseLevel, proposedCursesIds, ref forcedCurses);

        if (setAsProposed)
        {
            foreach (CursesList.CurseDescriptor forcedCurse in forcedCurses)
            {
                proposedCursesIds.Add(forcedCurse.CurseDescriptorIndex);
            }
        }
    }

    public void IncrementSubLevelCleared()
    {
        nbSubLevelCleared++;

        // Success latches once: with nbChunckToBeSuccessfull = 2, the second clear sets it and
        // later clears leave it true. Without data the count still rises but success is never set.
        if (!isSuccessfulled && data != null && data.nbChunckToBeSuccessfull <= nbSubLevelCleared)
        {
            isSuccessfulled = true;
        }
    }

    public void OnBeforeSave()
    {
        save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(RunScenarioData), data);
    }

    public void OnAfterLoad()
    {
        data = (RunScenarioData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(RunScenarioData), save_data);
    }
}
