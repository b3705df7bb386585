using System.Collections.Generic;
using UnityEngine;

public partial class DAInputMappingData
{
    /// <summary>
    /// The choices for ruleSetName: none (the layout stays), then each rule set that a mapping data names.
    /// </summary>
    private static IEnumerable<string> RuleSetDropdown()
    {
        HashSet<string> names = new HashSet<string> { "" };
        yield return "";
        foreach (DAInputMappingData data in Resources.LoadAll<DAInputMappingData>(""))
        {
            if (names.Add(data.ruleSetName))
                yield return data.ruleSetName;
        }
    }
}
