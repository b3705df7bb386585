/*
 * Lists groups of run scenarios, each valid for an inclusive range of run numbers, and collects
 * the candidates for a given run while leaving out those already done. In the editor, OnValidate
 * gives each group a readable label.
 */
using System.Collections.Generic;
using UnityEngine;

public class RunModelerManagerData : GameData
{
    [System.Serializable]
    public class RunScenarioPossibilities
    {
        public Vector2 runNumber = new Vector2(1, 1);
        public List<RunScenarioData> possiblesScenarios = new List<RunScenarioData>();

        [HideInInspector]
        public string groupName = "Empty Scenario";
    }
    public List<RunScenarioPossibilities> runScenarios = new List<RunScenarioPossibilities>();

    /// <summary>
    /// runNumber.x and runNumber.y bound the run inclusively: with (2, 4), runs 2, 3 and 4 match. A
    /// scenario listed in several matching groups is added once per group, which raises its chance
    /// in a uniform pick.
    /// </summary>
    public void FillPossiblesScenarios(int runNb, List<string> alreadyDoneScenariosGUID, ref List<RunScenarioData> possiblesScenarios)
    {
        possiblesScenarios.Clear();

        foreach (var runScenarioPossibility in runScenarios)
        {
            if(runScenarioPossibility.runNumber.x <= runNb && runNb <= runScenarioPossibility.runNumber.y)
            {
                foreach (var possiblesScenario in runScenarioPossibility.possiblesScenarios)
                {
                    if (!alreadyDoneScenariosGUID.Contains(possiblesScenario.GetGuid()))
                    {
                        possiblesScenarios.Add(possiblesScenario);
                    }
                }
            }
        }
    }

    void OnValidate()
    {
        foreach (RunScenarioPossibilities scenarioPossibility in runScenarios)
        {
            string groupName = "";
            if(scenarioPossibility.possiblesScenarios.Count == 0)
            {
                groupName = "Empty Scenario";
            }
            else
            {
                // Builds labels such as "[Run 2-4] A | B", or "[Run 3] A" when both bounds are
                // equal.
                groupName = $"[Run {scenarioPossibility.runNumber.x}{(scenarioPossibility.runNumber.x == scenarioPossibility.runNumber.y ? "" : $"-{scenarioPossibility.runNumber.y}")}] ";

                for (int i = 0; i < scenarioPossibility.possiblesScenarios.Count; i++)
                {
                    groupName += scenarioPossibility.possiblesScenarios[i].name;
                    groupName += (i < scenarioPossibility.possiblesScenarios.Count - 1 ? " | " : "");
                }
            }

            scenarioPossibility.groupName = groupName;
        }
    }
}
