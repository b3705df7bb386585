/*
 * Shows the details of a forge transformation node. It passes the upgrades that ForgeSettings
 * returns for the node's transformation and level to the base display, then sets localized title
 * and description terms and one animator per skull level.
 */
using Magic;
using System.Collections.Generic;
using UnityEngine;

public class WeaponDetailTransformUI : WeaponDetailUI
{
	public List<Animator> skullsLevels = new List<Animator>();

	public I2.Loc.Localize descriptionText;

	public I2.Loc.Localize titleText;

	public void DisplayWeapon(PlayerMeleeFightComponent fight, Flag weaponFlag, WeaponUpgradesList.WeaponInfo upgradesInfo, int weaponLevel, bool isInForge, bool showNextLevel, bool isEquiped, ForgeWeaponNodeUI nodeUI)
	{
		base.DisplayWeapon(fight, weaponFlag, upgradesInfo, weaponLevel, isInForge, showNextLevel, isEquiped, SingletonScriptableObject<ForgeSettings>.Instance.GetTransformationUpgrades(nodeUI.TransformationInfo, nodeUI.TransformationLevel));
		FlagInGameDescription flagDescription = fight.GetAttackSetGroup(weaponFlag).inGameDescription;
		descriptionText.Term = flagDescription.inGameDescription;
		titleText.Term = flagDescription.inGameName;
		// With weaponLevel 2 and four skulls, the first two play "Enable" and the other two play
		// "Disable".
		for (int i = 0; i < skullsLevels.Count; i++)
		{
			if (i < weaponLevel)
			{
				skullsLevels[i].Play("Enable");
			}
			else
			{
				skullsLevels[i].Play("Disable");
			}
		}
		// For normal attacks the title is replaced by the transformation level's name when one is
		// found.
		if (weaponFlag.GetCategory == "NormalAttack")
		{
			WeaponTransformationData.WeaponTransformLevelInfo transformationLevelInfo = SingletonScriptableObject<ForgeSettings>.Instance.GetTransformationLevelInfo(nodeUI.TransformationInfo, nodeUI.TransformationLevel);
			if (transformationLevelInfo != null)
			{
				titleText.Term = transformationLevelInfo.ingameName;
			}
		}
	}
}
