/*
 * Matches weapon-upgrade events on the weapon flag, an optional max-level requirement and the new
 * weapon level, checked in that order.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class UpgradeWeaponGameRunEventFilterData : GameRunEventFilterData
{

    public CheckFlag weaponCheck = new CheckFlag();
    public CheckIntList checkNewWeaponLevel = new CheckIntList();
    public bool checkOnlyMaxLevelUpgrade = false;
    protected override Type EventType
    {
        get
        {
            return typeof(UpgradeWeaponGameRunEvent);
        }
    }

    public override bool IsEventValid(GameRunEvent evt)
    {
        UpgradeWeaponGameRunEvent upgradedWeaponEvt = evt as UpgradeWeaponGameRunEvent;
        // Rejects other event types and events without upgraded weapon info, because the checks
        // that follow read its flag and level.
        if (upgradedWeaponEvt == null || upgradedWeaponEvt.upgradedWeaponInfo == null) return false;
        return weaponCheck.IsValid(upgradedWeaponEvt.upgradedWeaponInfo.weaponFlag)
            && CheckMaxLevel(upgradedWeaponEvt.isMaxLevel)
            && checkNewWeaponLevel.IsValid(new Integer(upgradedWeaponEvt.upgradedWeaponInfo.level));
    }

    /// <summary>
    /// With checkOnlyMaxLevelUpgrade off, every upgrade passes; with it on, only upgrades flagged
    /// as reaching max level pass.
    /// </summary>
    private bool CheckMaxLevel(bool isMaxLevel)
    {
        if (!checkOnlyMaxLevelUpgrade) return true;
        return isMaxLevel;
    }
}
