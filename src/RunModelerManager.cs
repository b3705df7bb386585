/*
 * Picks a run scenario when a run starts, feeds it level-change progress during the run, and
 * answers queries for the weapons and curses it forces. It also forwards weapon drops and chunk
 * proposals and queries to the weapon and chunk odds modelers, and tells both when a run ends.
 * Completed scenarios are remembered by GUID so later selections skip them. ApplySavedData
 * restores this state from PersistentGameData.
 */
using Magic.Gameplay.DropTable;
using System.Collections.Generic;
using UnityEngine;
using DropTable;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;

[RequireComponent(typeof(WeaponOddsModeler))]
[RequireComponent(typeof(ChunkOddsModeler))]
public class RunModelerManager : SingletonNoEdit<RunModelerManager>
{
    public RunModelerManagerData data;

    public WeaponOddsModeler weaponOddsModeler;
    public ChunkOddsModeler chunkOddsModeler;

    [System.NonSerialized]
    public RunScenario currentRunScenario = null; 

    [System.NonSerialized]
    public List<string> alreadyDoneScenarios = new List<string>(); //GUID to avoid always select the same scenario

    /// <summary>
    /// Created in Start together with the run event subscriptions, before OnRunStart can use it.
    /// </summary>
    private MDSRandom random;

    private List<RunScenarioData> possiblesScenarios = new List<RunScenarioData>();

    /// <summary>
    /// Set by ForceNextScenario and used by the next OnRunStart instead of a random pick, then
    /// cleared; it is also cleared at run end.
    /// </summary>
    private RunScenarioData nextScenarioForced = null;

    public void Start()
    {
        DA_GameRunManager.singleton.OnRunStart += OnRunStart;
        DA_GameRunManager.singleton.OnRunEnd += OnRunEnd;

        random = new MDSRandom(true, GetInstanceID());
    }

    void OnDestroy()
    {
        DA_GameRunManager.singleton.OnRunStart -= OnRunStart;
        DA_GameRunManager.singleton.OnRunEnd -= OnRunEnd;
    }

    /// <summary>
    /// Candidates are filtered with the run count plus one and with the done GUIDs; with no
    /// candidate, currentRunScenario keeps its current value. The level-change handler is added
    /// only when a scenario exists, matching the check in OnRunEnd.
    /// </summary>
    private void OnRunStart()
    {
        if (nextScenarioForced == null)
        {
            possiblesScenarios.Clear();
            data.FillPossiblesScenarios(PersistentGameData.instance.allData.runCount + 1, alreadyDoneScenarios, ref possiblesScenarios);

            if (possiblesScenarios.Count > 0)
            {
                currentRunScenario = possiblesScenarios[random.GetRandomInt(0, possiblesScenarios.Count - 1)].CreateScenario();
            }
        }
        else
        {
            currentRunScenario = nextScenarioForced.CreateScenario();
            nextScenarioForced = null;
        }

        if (currentRunScenario != null)
        {
            DALevelManager.singleton.onChangeLevel += OnChangeLevel;
        }

        weaponOddsModeler.OnRunStart();
    }

    /// <summary>
    /// Unsubscribes before nulling the scenario, because the same null check decides whether the
    /// handler was added.
    /// </summary>
    private void OnRunEnd()
    {
        if(currentRunScenario != null)
        {
            DALevelManager.singleton.onChangeLevel -= OnChangeLevel;
        }
        currentRunScenario = null;
        weaponOddsModeler.OnRunEnd();
        chunkOddsModeler.OnRunEnd();
        nextScenarioForced = null;
    }

    /// <summary>
    /// Each level change counts as a cleared sub-level. Once the scenario reports success, its GUID
    /// is stored so that FillPossiblesScenarios excludes it from later runs.
    /// </summary>
    private void OnChangeLevel()
    {
        if (currentRunScenario == null)
            return;

        currentRunScenario.IncrementSubLevelCleared();
        if (currentRunScenario.IsSuccessfulled)
        {
            alreadyDoneScenarios.Add(currentRunScenario.Data.GetGuid());
        }
    }

    public Flag GetForcedWeaponFromScenario(bool increaseIndex)
    {
        if (currentRunScenario == null || !currentRunScenario.HasWeaponToForce)
            return null;
        
        return currentRunScenario.GetNextForcedWeaponAndIncreaseCurrentIndex(increaseIndex);
    }

    public string GetNextForcedWeaponCategory()
    {
        if (currentRunScenario == null || !currentRunScenario.HasWeaponToForce)
            return null;

        return currentRunScenario.GetNextForcedWeaponCategory();
    }

    /// <summary>
    /// The list is cleared before the scenario check, so clearList empties it even without a
    /// scenario. A curse is kept only if the player does not have it yet, its quantity is positive
    /// when checkQuantity is set, and it is selectable for the first player's controller. The loop
    /// runs backwards so RemoveAt skips no entry.
    /// </summary>
    public void FillForcedCursesFromScenario(int branchIndex, int curseLevel, bool clearList, bool checkQuantity, bool setAsProposed, ref List<CursesList.CurseDescriptor> forcedCurses)
    {
        if (clearList)
            forcedCurses.Clear();

        if (currentRunScenario == null)
            return;

        currentRunScenario.FillNextForcedCurses(branchIndex, curseLevel, setAsProposed, ref forcedCurses);

        for (int i = forcedCurses.Count - 1; i >= 0; i--)
        {
            if (!SingletonMagic<CursesManager>.singleton.HasCurse(forcedCurses[i].CurseDescriptorIndex)
                && ((checkQuantity && forcedCurses[i].CurrentQuantity > 0) || !checkQuantity)
                && forcedCurses[i].isSelectable.GetValue(PlayerSpawner.GetFirstPlayer()?.controller))
                continue;

            forcedCurses.RemoveAt(i);
        }
    }

    public void OnWeaponDropped(Flag weapon)
    {
        if (weapon == null)
            return;

        weaponOddsModeler.OnWeaponDropped(weapon);
    }

    public float GetWeightToAddForGenDescriptor(LevelChunkData chunkData, int genDescId)
    {
        return chunkOddsModeler.GetWeightToAddForGenDescriptor(chunkData, genDescId);
    }

    public void OnChunkProposed(LevelChunkData chunkData, LevelChunkData.GenDescriptorInfo genDesc)
    {
        chunkOddsModeler.OnChunkProposed(chunkData, genDesc);
    }

    /// <summary>
    /// When no done-scenario list is saved, the method returns right after restoring the scenario,
    /// leaving the odds modelers and the level-change handler untouched. The handler is added only
    /// while a run is in the Started state.
    /// </summary>
    public void ApplySavedData()
    {
        currentRunScenario = PersistentGameData.instance.GetCurrentRunScenario()?.Copy();
        
        var saveList = PersistentGameData.instance.GetDoneRunScenarios();
        if (saveList == null)
            return;

        saveList.CopyToCustomEnumerable(ref alreadyDoneScenarios);

        weaponOddsModeler.ApplySavedData();
        chunkOddsModeler.ApplySaveData();

        if(DA_GameRunManager.singleton.CurrentState == DA_GameRunManager.EGameRunState.Started && currentRunScenario != null)
        {
            DALevelManager.singleton.onChangeLevel += OnChangeLevel;
        }
    }

    /// <summary>
    /// The inner break stops only the current group, so if several groups hold a scenario with that
    /// name, the last one found wins. No match clears any earlier forced choice.
    /// </summary>
    public void ForceNextScenario(string scenarioName)
    {
        nextScenarioForced = null;

        foreach (var scenarioPossibilities in data.runScenarios)
        {
            foreach (var scenario in scenarioPossibilities.possiblesScenarios)
            {
                if (scenario.name == scenarioName)
                {
                    nextScenarioForced = scenario;
                    break;
                }
            }
        }
        
    }

}
