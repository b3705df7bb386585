/*
 * Matches weapon-recycle events on the recycled weapon's flag, rarity and level and on the type
 * and quantity of the collectible received. All five checks are joined by short-circuit AND.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class RecycleWeaponGameRunEventFilterData : GameRunEventFilterData
{
    /// <summary>
    /// Weapon rarity is checked against the curse descriptor's rarity enum.
    /// </summary>
    [Serializable]
    public class CheckWeaponRarity : CheckEnum<CursesList.CurseDescriptor.CurseRarity> { }

    public CheckFlag wantedWeaponFlag = new CheckFlag();
    public CheckWeaponRarity wantedWeaponRarity = new CheckWeaponRarity();
    /// <summary>
    /// Weapon level and collectible quantity are both compared through IntValueCheckList, the same
    /// check type the run filters use for difficulty.
    /// </summary>
    public IntValueCheckList wantedWeaponLevel = new IntValueCheckList();
    public CheckCollectibleType wantedCollectibleType = new CheckCollectibleType();
    public IntValueCheckList wantedCollectibleQuantity = new IntValueCheckList();

    protected override Type EventType
    {
        get
        {
            return typeof(RecycleWeaponGameRunEvent);
        }
    }

    public override bool IsEventValid(GameRunEvent evt)
    {
        RecycleWeaponGameRunEvent recycleWeaponEvt = evt as RecycleWeaponGameRunEvent;
        return wantedWeaponFlag.IsValid(recycleWeaponEvt.recycledWeaponInfo.weaponFlag)
            && wantedWeaponRarity.IsValid(recycleWeaponEvt.rarity)
            && wantedWeaponLevel.IsValid(recycleWeaponEvt.recycledWeaponInfo.level)
            && wantedCollectibleType.IsValid(recycleWeaponEvt.collectibleType)
            && wantedCollectibleQuantity.IsValid(recycleWeaponEvt.collectibleNumber);
    }
}
