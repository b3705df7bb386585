/*
 * A weapon card whose empty state stays visible as a trash slot. In that state levels and rarity
 * are cleared with -1, leaving the pips active but unfilled and showing the empty rarity marker.
 * It also shows the trash sprite and term and hides the info holder. The classic state shows the
 * info holder again.
 */
using I2.Loc;
using Magic.Helpers;
using UnityEngine;

public class WeaponTrashUI : WeaponSmallUI
{
    [SerializeField]
    public Sprite trashSprite;

    [I2Term]
    [SerializeField]
    public string trashTerm;

    [SerializeField]
    public GameObject infoHolder;

    protected override void EmptyDisplay()
    {
        DisplayLevels(-1);
        DisplayRarity(-1);
        weaponImage.sprite = trashSprite;
        weaponName.Term = trashTerm;
        infoHolder.SetActive(false);
    }

    protected override void ClassicDisplay(PlayerMeleeFightComponent fightComp, PlayerMeleeFightComponent.WeaponInfo weaponInfo)
    {
        base.ClassicDisplay(fightComp, weaponInfo);
        infoHolder.SetActive(true);
    }
}
