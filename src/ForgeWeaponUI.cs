/*
 * Shows one weapon slot in the forge window. It fills the name, description, icon, rarity styling,
 * category badge and level pips from the player's fight component and the current upgrade list,
 * and forwards selection to the owning ForgeUI. A slot is locked and shows the disabled panel when
 * its weapon is missing or absent from the upgrade list; display-only slots are locked as well.
 * Selection drives animator triggers, and the Select trigger is postponed to LateUpdate if the
 * animator is not initialized yet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using Magic;
using Magic.Helpers;

public class ForgeWeaponUI : MonoBehaviour
{
    public ForgeUI ForgeMainWindow { get; set; }

    public Button button;
    public GameObject[] enablePanel;
    public GameObject disablePanel;

    public Localize weaponName;
    public TextMeshProUGUI weaponText;
    public Localize weaponDescription;
    public Image weaponImage;

    /// <summary>
    /// Indexed by the numeric rarity value, so entries must follow the rarity enum order.
    /// </summary>
    [Serializable]
    public class RarityInfo
    {
        public GameObject visual;
        public Color textColor = Color.white;
    }
    public RarityInfo[] rarityVisual;

    /// <summary>
    /// Category badges: index 0 for NormalAttack, 1 for SpecialAttack, 2 for ManaAttack.
    /// </summary>
    public GameObject[] weaponType;

    public Animator globalAnimator;
    /// <summary>
    /// One animator per level pip, in level order.
    /// </summary>
    public Animator[] weaponLevel;

    public PlayerMeleeFightComponent.WeaponInfo WeaponInfo { get; private set; }
    public WeaponUpgradesList.WeaponInfo UpgradesInfo { get; private set; }
    public bool SelectionLock { get; set; }

    bool isSelected = false;
    public bool IsSelected { get { return isSelected; } }

    private PlayerMeleeFightComponent playerFightComp;
    private bool needToSelect;

    /// <summary>
    /// Clearing both flags lets a re-enabled slot be selected again and drops any postponed Select.
    /// </summary>
    public void OnDisable()
    {
        isSelected = false;
        needToSelect = false;
    }

    public void SetWeapon(PlayerMeleeFightComponent.WeaponInfo weapon, PlayerMeleeFightComponent fightcomp)
    {
        WeaponInfo = weapon;
        this.playerFightComp = fightcomp;
        // Any one of three conditions locks the slot: no weapon, no flag, or a flag missing from
        // the current upgrade list.
        if (weapon == null || weapon.weaponFlag == null || !SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.ContainsWeapon(weapon.weaponFlag))
        {
            for (int i = 0; i < enablePanel.Length; ++i)
            {
                enablePanel[i]?.SetActive(false);
            }
            disablePanel.SetActive(true);
            SelectionLock = true;
            if (button)
            {
                button.enabled = false;
            }
        }
        else
        {
            SelectionLock = false;
            if (button)
            {
                button.enabled = true;
            }
            for (int i = 0; i < enablePanel.Length; ++i)
            {
                enablePanel[i]?.SetActive(true);
            }

            disablePanel.SetActive(false);

            this.UpgradesInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weapon.weaponFlag);

            UpdateWeaponInfo();
            UpdateWeaponevelInfo();
        }
    }

    /// <summary>
    /// Skips the upgrade-list check of SetWeapon and always locks selection, so the slot only
    /// displays the weapon.
    /// </summary>
    public void SetWeaponOnlyDisplay(PlayerMeleeFightComponent.WeaponInfo weapon, PlayerMeleeFightComponent fightcomp)
    {
        WeaponInfo = weapon;
        this.playerFightComp = fightcomp;

        for (int i = 0; i < enablePanel.Length; ++i)
        {
            enablePanel[i]?.SetActive(true);
        }

        disablePanel.SetActive(false);

        SelectionLock = true;
        button.enabled = false;

        this.UpgradesInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weapon.weaponFlag);

        UpdateWeaponInfo();
        UpdateWeaponevelInfo();
    }

    private void UpdateWeaponInfo()
    {
        // Name, description and icon come from the attack set group that matches the weapon's flag
        // on the given fight component.
        FlagInGameDescription currentDesc = playerFightComp.GetAttackSetGroup(WeaponInfo.weaponFlag).inGameDescription;
        weaponName.Term = currentDesc.inGameName;
        weaponDescription.Term = currentDesc.inGameDescription;
        weaponImage.sprite = currentDesc.inGameIcon;

        for (int i = 0; i < rarityVisual.Length; ++i)
        {
            // Only the entry whose index equals the rarity value stays active, and the text takes
            // that entry's color. For example, rarity value 2 activates rarityVisual[2] only.
            rarityVisual[i]?.visual?.SetActive(i == (int)UpgradesInfo.rarity);
            if (weaponText != null && i == (int)UpgradesInfo.rarity)
            {
                weaponText.color = rarityVisual[i].textColor;
            }
        }

        for (int i = 0; i < weaponType.Length; ++i)
        {
            weaponType[i].SetActive(false);
        }

        // All badges were hidden above, so a category other than these three leaves none visible.
        switch (WeaponInfo.weaponFlag.GetCategory)
        {
            case "NormalAttack":
                weaponType[0].SetActive(true);
                ForgeSettings.ScytheTransformInfo scytheInfo = null;
                int transformLevel = -1;
                // For the normal attack, the name is replaced by the in-game name of the current
                // scythe transformation level when ForgeSettings reports one.
                SingletonScriptableObject<ForgeSettings>.Instance.GetCurrentTransformInfo(ref scytheInfo, ref transformLevel);
                if(scytheInfo != null)
                {
                    var transformInfo = SingletonScriptableObject<ForgeSettings>.Instance.GetTransformationLevelInfo(scytheInfo, transformLevel);
                    if (transformInfo != null)
                    {
                        weaponName.Term = transformInfo.ingameName;
                    }
                }
                break;

            case "SpecialAttack":
                weaponType[1].SetActive(true);
                break;

            case "ManaAttack":
                weaponType[2].SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// When upgradeLevel is true, the newest level pip plays its unlock animation. The pips are
    /// updated through MagicUtility.RunAfter with Time.fixedUnscaledDeltaTime rather than directly
    /// in this call.
    /// </summary>
    public void UpdateWeaponevelInfo(bool upgradeLevel = false)
    {
        MagicUtility.RunAfter(() =>
        {
            for (int i = 0; i < weaponLevel.Length; ++i)
            {
                UpdateWeaponLevelVisual(i, upgradeLevel);
            }
        }, Time.fixedUnscaledDeltaTime);
    }

    private void UpdateWeaponLevelVisual(int levelIndex, bool upgradeLevel)
    {
        // Example with level 3 and upgradeLevel true: pips 0 and 1 play Enable, pip 2 plays
        // Unlock, and pips 3 and above play Disable.
        if (upgradeLevel && levelIndex == WeaponInfo.level - 1)
        {
            weaponLevel[levelIndex].Play("Unlock");
        }
        else if (levelIndex < WeaponInfo.level)
        {
            weaponLevel[levelIndex].Play("Enable");
        }
        else
        {
            weaponLevel[levelIndex].Play("Disable");
        }
    }

    public void Select()
    {
        if (!SelectionLock && !isSelected)
        {
            ForgeMainWindow.ChangeWeapon(this);
            isSelected = true;
            // Resetting the opposite trigger keeps a pending Deselect from firing after Select. If
            // the animator is not initialized yet, the trigger is postponed through needToSelect.
            if (globalAnimator.isInitialized)
            {
                globalAnimator.ResetTrigger("Deselect");
                globalAnimator.SetTrigger("Select");
            }
            else
            {
                needToSelect = true;
            }
        }
    }
    public void Unselect()
    {
        if (!SelectionLock && isSelected)
        {
            isSelected = false;
            globalAnimator.ResetTrigger("Select");
            globalAnimator.SetTrigger("Deselect");
        }
    }

    public void LateUpdate()
    {
        // Fires the postponed Select once the animator reports it is initialized, then clears the
        // flag so it fires only once.
        if (needToSelect && globalAnimator.isInitialized)
        {
            globalAnimator.ResetTrigger("Deselect");
            globalAnimator.SetTrigger("Select");
            needToSelect = false;
        }
    }
}
