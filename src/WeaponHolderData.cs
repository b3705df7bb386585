/*
 * Asset holding the default weapon flag that WeaponHolder starts with and returns to when its data
 * changes.
 */
using Magic.Tools;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.DialogueSystem.Talks;
using UnityEngine.ProceduralUI;

[CreateAssetMenu(fileName = "WeaponHolderData", menuName = "Data/Gameplay/WeaponHolderData")]
public class WeaponHolderData : GameData
{
    public Flag defaultWeapon;
}
