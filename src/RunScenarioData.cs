/*
 * Designer asset describing a scenario: how many sub-levels must be cleared for success, an
 * ordered list of weapons to force, and curses to force per branch. RunScenario reads it through
 * Data. FillForcedCurseForBranchIndexAndRank appends to the caller's list the curses of the
 * branch's entry that match the requested level and were not already proposed. OnValidate tags
 * each branch entry with a name and color for the editor.
 */
using Magic.Helpers;
using System.Collections.Generic;
using UnityEngine;

public class RunScenarioData : GameData, IDatabaseSaved
{
    [HideInInspector, SerializeField] private string guid;

    public string GetGuid() => guid;

    public int nbChunckToBeSuccessfull = 1;
    public List<Flag> forcedWeaponFlag = new List<Flag>();
    [Space]
    public List<ForcedCurseByBranch> forcedCursesFromBranch = new List<ForcedCurseByBranch>();

    public RunScenario CreateScenario()
    {
        return new RunScenario(this);
    }

    public void FillForcedCurseForBranchIndexAndRank(int branchIndex, int curseLevel, List<string> alreadyProposedIDs, ref List<CursesList.CurseDescriptor> forcedCurses)
    {
        ForcedCurseByBranch forcedCurses_ = GetForcedCurseForBranch(branchIndex);
        if (forcedCurses_ == null)
        {
            return;
        }

        // Example: IDs A, B and C with A already proposed and B at another level add only C,
        // provided C's descriptor is found.
        List<string> forcedCurseIDsAtThatBranch = forcedCurses_.GetIds();
        foreach (string curseID in forcedCurseIDsAtThatBranch)
        {
            if (alreadyProposedIDs.Contains(curseID))
            {
                continue;
            }

            CursesList.CurseDescriptor curseDescriptor = CursesSettings.Instance.currentCursesList.GetDescriptor(curseID);
            if (curseDescriptor == null)
            {
                // An ID with no descriptor in the current curses list is logged and skipped rather
                // than stopping the loop.
                MagicDebug.DebugLogError("Can't find curse for ID " + curseID + " !");
                continue;
            }

            if (curseDescriptor.level != curseLevel)
            {
                continue;
            }

            forcedCurses.Add(curseDescriptor);
        }
    }

    private ForcedCurseByBranch GetForcedCurseForBranch(int branchIndex)
    {
        // Null entries are skipped; if two entries share a branch index, only the first is used.
        for (int i = 0; i < forcedCursesFromBranch.Count; i++)
        {
            if (forcedCursesFromBranch[i] != null && forcedCursesFromBranch[i].branchIndex == branchIndex)
            {
                return forcedCursesFromBranch[i];
            }
        }

        return null;
    }

    private void OnValidate()
    {
        foreach (var item in forcedCursesFromBranch)
        {
            Color color;
            string groupName = "BRANCH";

            // Indices 0, 1 and 2 map to red, blue and green; any other index gets white and a
            // placeholder name.
            switch (item.branchIndex)
            {
                case 0:
                    groupName = "RED";
                    color = Color.red;
                    break;
                case 1:
                    groupName = "BLUE";
                    color = Color.blue;
                    break;
                case 2:
                    groupName = "GREEN";
                    color = Color.green;
                    break;
                default:
                    groupName = "BRANCH ???";
                    color = Color.white;
                    break;
            }
            item.color = color;
            item.groupName = groupName;
        }
    }

    [System.Serializable]
    public class ForcedCurseByBranch
    {
        public int branchIndex;
        public CurseIDList curseIdList = new CurseIDList();

        /// <summary>
        /// Filled by OnValidate from branchIndex, so manual values are overwritten on the next
        /// validation.
        /// </summary>
        [HideInInspector] public Color color = Color.white;
        [HideInInspector] public string groupName = "BRANCH";

        public List<string> GetIds() { return curseIdList.cursesIds; }


        private void BeginSetColor()
        {
            GUI.backgroundColor = color;
        }
        private void EndSetColor()
        {
            GUI.backgroundColor = Color.white;
        }
    }
}
