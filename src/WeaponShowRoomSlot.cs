/*
 * One entry in the weapon showroom list. The UI module calls Setup to bind it to a weapon flag and
 * attack set group, decide its locked state and show its rarity marker. OnSelect and OnDeselect
 * toggle its highlight and drive the shared weapon visual. GiveWeapon hands the weapon to the
 * first spawned player. RarityComparer orders slots by their upgrade-list rarity.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using
 Magic.Helpers;

public class WeaponShowRoomSlot : MonoBehaviour
{
    public class RarityComparer : IComparer<WeaponShowRoomSlot>
    {
        /// <summary>
        /// Slots whose weapon has no upgrade info sort before those that have it, and the rest sort
        /// by ascending rarity. For example, with infos null, rarity 2 and rarity 0, the order is
        /// null, 0, 2.
        /// </summary>
        public int Compare(WeaponShowRoomSlot x, WeaponShowRoomSlot y)
        {
            var xInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(x.WeaponFlag);
            var yInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(y.WeaponFlag);

            if (xInfo != null && yInfo == null)
            {
                return 1;
            }
            else if (xInfo == null && yInfo != null)
            {
                return -1;
            }

            else if (xInfo == null && yInfo == null)
            {
                return 0;
            }

            return xInfo.rarity.CompareTo(yInfo.rarity);
        }
    }  

    #region VARIABLES
    public AttackSetGroup ASG { get; private set; }
    public Flag WeaponFlag { get; private set; }
    public bool IsUnlock { get; private set; }

    public RectTransform rectTransform;
    public Button button;
    public Localize weaponName;
    public GameObject highlight;
    public Image weaponIcon;

    public GameObject contentHolder;
    public GameObject lockHolder;

    private WeaponShowRoomUI parent;

    /// <summary>
    /// The tab index passed in by the UI, forwarded to ChangeWeapon when the weapon is given.
    /// </summary>
    private int category;

    public GameObject[] rarityVisual;

    public WeaponUpgradesList.WeaponInfo UpgradeInfo { get; private set; }
    #endregion

    #region METHODS

    private void Awake()
    {
        
    }

    public void Setup(WeaponShowRoomUI _parent, Flag _flag, AttackSetGroup _asg, int _category)
    {
        parent = _parent;
        ASG = _asg;
        WeaponFlag = _flag;
        weaponName.SetTerm(ASG.inGameDescription.inGameName);
        weaponIcon.sprite = ASG.inGameDescription.inGameIcon;

        category = _category;

        // The DEBUG showroom treats every weapon as unlocked. Otherwise the unlock manager
        // decides.
        if(parent.GPEBehaviour == WeaponShowRoom_NPC.EBehaviour.DEBUG)
        {
            IsUnlock = true;
        }
        else
        {
            IsUnlock = SingletonNoEdit<UnlockedItemManager>.singleton.IsItemUnlocked(WeaponFlag);
        }
        
        // Exactly one of the two holders is visible: the weapon content when unlocked, the lock
        // art otherwise.
        contentHolder.SetActive(IsUnlock);
        lockHolder.SetActive(!IsUnlock);

        // Turns off every rarity visual, then enables the one matching the rarity; rarities past
        // the array show nothing. Weapons with no upgrade info show no rarity visual.
        UpgradeInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(WeaponFlag);
        for (int i = 0; i < rarityVisual.Length; i++)
        {
            rarityVisual[i]?.SetActive(false);
        }

        if (UpgradeInfo != null && (int)UpgradeInfo.rarity < rarityVisual.Length)
        {
            rarityVisual[(int)UpgradeInfo.rarity].SetActive(true);
        }
    }

    public void OnSelect()
    {
        highlight.SetActive(true);
        // Relies on parent.weaponVisual already being assigned, which the NPC does before opening
        // the UI.
        parent.weaponVisual.DisplayForWeapon(WeaponFlag);
    }

    public void OnDeselect()
    {
        highlight.SetActive(false);
    }

    /// <summary>
    /// Acts only when the first player is a PlayerDeathApprenticeControllableController. It changes
    /// the equipped weapon at the given level and also adds the weapon flag to the player's
    /// controller.
    /// </summary>
    public void GiveWeapon(int weaponLevel)
    {
        if(PlayerSpawner.GetFirstPlayer())
        {
            PlayerDeathApprenticeControllableController apprenticeController = PlayerSpawner.GetFirstPlayer() as PlayerDeathApprenticeControllableController;
            if(apprenticeController != null)
            {
                apprenticeController.playerFight.ChangeWeapon(WeaponFlag, weaponLevel, 0, true, category);
                apprenticeController.controller.AddFlag(WeaponFlag);
            }
        }
    }

    #endregion
}
