/*
 * Asset naming the Rewired layout rule set that DAInputHandler applies when flags select this
 * mapping.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.DialogueSystem.Talks;

[CreateAssetMenu(fileName = "DAInputMappingData", menuName = "Data/Inputs/DAInputMappingData")]
public partial class DAInputMappingData : GameData
{
    [ValueDropdown(nameof(RuleSetDropdown))]
    public string ruleSetName = "Default";
}
