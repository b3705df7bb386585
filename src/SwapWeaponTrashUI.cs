/*
 * Fills one card with a weapon's name, icon, level pips and rarity visual, or shows an empty-slot
 * state. Setup is the entry point and picks the empty state when the info or its weaponFlag is
 * null.
 */
using Magic.Helpers;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SwapWeaponTrashUI : MonoBehaviour
{
    public Sprite emptyWeaponSprite;
    [I2Term]
    public string emptyWeaponTerm;

    [System.Serializable]
    public class RarityInfo
    {
        public GameObject visual;
        public Color textColor = Color.white;
    }
    public List<RarityInfo> rarities = new List<RarityInfo>();

    public List<WeaponLevelUI> weaponLevelsUI = new List<WeaponLevelUI>();

    /// <summary>
    /// Objects in this list are turned off for the empty state and on for a real weapon.
    /// </summary>
    public List<GameObject> toDisableOnEmpty = new List<GameObject>();

    public Image weaponImage;

    public I2.Loc.Localize weaponName;
    public TextMeshProUGUI weaponText;
    public I2.Loc.Localize weaponNameEmpty;

    public void Setup(FightComponent fightComp, PlayerMeleeFightComponent.WeaponInfo weaponInfo)
    {
        if (weaponInfo != null && weaponInfo.weaponFlag != null)
        {
            EnableObjects(true);

            weaponName.gameObject.SetActive(true);
            weaponNameEmpty.gameObject.SetActive(false);
            // Name term and icon come from the in-game description of the attack set group for
            // this flag.
            FlagInGameDescription inGameDesc = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag)?.inGameDescription;
            weaponName.Term = inGameDesc.inGameName;
            weaponImage.sprite = inGameDesc.inGameIcon;
            DisplayLevels(weaponInfo.level);
            // The rarity enum from the forge upgrade list is cast to int and used as an index into
            // rarities.
            int rarityType = (int)SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weaponInfo.weaponFlag).rarity;
            DisplayRarity(rarityType);
        }
        else
        {
            weaponName.gameObject.SetActive(false);
            weaponNameEmpty.gameObject.SetActive(true);
            EnableObjects(false);
            weaponImage.sprite = emptyWeaponSprite;
            weaponNameEmpty.Term = emptyWeaponTerm;
            // The empty state lights no level pips and uses rarity entry 0.
            DisplayLevels(0);
            DisplayRarity(0);
        }
    }

    private void DisplayRarity(int rarity)
    {
        for (int i = 0; i < rarities.Count; i++)
        {
            // Only the entry at the given index is active. An index outside the list leaves every
            // visual off and the text color unchanged.
            rarities[i].visual?.SetActive(i == rarity);
            if (weaponText && i == rarity)
            {
                weaponText.color = rarities[i].textColor;
            }
        }
    }

    private void DisplayLevels(int level)
    {
        for(int i = 0; i < weaponLevelsUI.Count;i++)
        {
            // Pip i lights when level > i, so level 2 lights pips 0 and 1.
            weaponLevelsUI[i].Display(level > i);
        }
    }

    private void EnableObjects(bool enable)
    {
        foreach(GameObject go in toDisableOnEmpty)
        {
            go.SetActive(enable);
        }
    }
}
