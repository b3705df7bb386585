/*
 * Refreshes the stats details panel. UpdateValues first fills the three weapon slots from the
 * first player's melee component, then asks each stat row to recompute itself. A filled weapon
 * slot shows its icon, one level pip per level, a single rarity marker and an optional detail
 * object. A slot with no weapon is hidden.
 */
using Magic.UI;
using UnityEngine;

/// <summary>
/// Player Stats UI.
/// The script displays Player Stats UI values.
/// </summary>
public class PlayerStatsDetailsUI: UIModule
{
    #region Inspector Variables
    /// <summary>
    /// Indexed 0 to 2 for the normal, first additional and second additional weapons, so it needs
    /// three entries.
    /// </summary>
    public StatisticsPanelElementUI[] weapons;
    public GameObject[] weaponsDetail;

    public PlayerStatsDetailElementUI[] statsElements;
    #endregion

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
    }

    public void UpdateValues()
    {
        UpdateWeapons();

        UpdateDetailsValues();
    }

    private void UpdateWeapons()
    {
        PlayerMeleeFightComponent fightComp = null;

        // Without a melee component nothing changes, and the slots keep their previous state.
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out fightComp))
        {
            UpdateWeapon(0, fightComp.CurrentNormalWeapon, fightComp);
            UpdateWeapon(1, fightComp.CurrentAdditionalWeapon1, fightComp);
            UpdateWeapon(2, fightComp.CurrentAdditionalWeapon2, fightComp);
        }
    }

    void UpdateWeapon(int weaponIndex, PlayerMeleeFightComponent.WeaponInfo weaponInfo, PlayerMeleeFightComponent fightComp)
    {
        if (weaponInfo == null || weaponInfo.weaponFlag == null)
        {
            weapons[weaponIndex].holder.SetActive(false);
        }
        else
        {
            FlagInGameDescription ingameDesc = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag).inGameDescription;
            weapons[weaponIndex].icon.sprite = ingameDesc.inGameIcon;

            weapons[weaponIndex].holder.SetActive(true);

            for (int i = 0; i < weapons[weaponIndex].levels.Length; i++)
            {
                // A level of 2 turns on pips 0 and 1 and hides the rest.
                weapons[weaponIndex].levels[i].SetActive(i < weaponInfo.level);
            }

            WeaponUpgradesList.WeaponInfo weaponUpgradeInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weaponInfo.weaponFlag);

            // All rarity markers are cleared first, so at most one stays on; with no upgrade info,
            // none is shown.
            for (int i = 0; i < weapons[weaponIndex].rarity.Length; i++)
            {
                weapons[weaponIndex].rarity[i].SetActive(false);
            }

            if(weaponUpgradeInfo != null)
                weapons[weaponIndex].rarity[(int)weaponUpgradeInfo.rarity].SetActive(true);
            
            // Weapons in the "ManaAttack" category get their detail object hidden.
            if(weaponsDetail[weaponIndex] != null && weaponInfo.weaponFlag != null && weaponInfo.weaponFlag.GetCategory != "ManaAttack" )
                weaponsDetail[weaponIndex].SetActive(true);
            else if (weaponsDetail[weaponIndex] != null)
                weaponsDetail[weaponIndex].SetActive(false);
        }
    }

    private void UpdateDetailsValues()
    {
        for (int i = 0; i < statsElements.Length; i++)
        {
            // Null entries are skipped.
            statsElements[i]?.UpdateValue();
        }
    }
}
