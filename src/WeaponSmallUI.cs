/*
 * Fills a small weapon card from a fight component and a weapon info record. InitUI takes the
 * empty path when the info or its weapon flag is null, which here just hides the card; otherwise
 * it takes the classic path. The classic path shows the weapon's in-game icon and name, resets
 * both colors to white, lights the level pips and shows the rarity visual given by the forge
 * upgrade list. Subclasses override the two display paths. OnAnimFinished forwards to OnAnimEnd
 * when a listener is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Magic;
using System;

public class WeaponSmallUI : MonoBehaviour
{
    [SerializeField]
    public Localize weaponName;
    [SerializeField]
    public TextMeshProUGUI weaponNameText;
    [SerializeField]
    public Image weaponImage;
    [SerializeField]
    public GameObject[] rarityVisual;
    [SerializeField]
    public GameObject emptyRarity;

    public List<WeaponLevelUI> weaponLevelsUI = new List<WeaponLevelUI>();

    [SerializeField] public Animator animator;
    /// <summary>
    /// Trigger name on the animator, fired by LaunchTrashAnim.
    /// </summary>
    private const string TRASHED_PARAM = "Trashed";
    public Action OnAnimEnd;

    public void OnAnimFinished()
    {
        OnAnimEnd?.Invoke();
    }

    public void InitUI(PlayerMeleeFightComponent fightComp, PlayerMeleeFightComponent.WeaponInfo weaponInfo)
    {
        if (weaponInfo == null || weaponInfo.weaponFlag == null)
        {
            EmptyDisplay();
        }
        else
        {
            ClassicDisplay(fightComp, weaponInfo);
        }
    }

    public void LaunchTrashAnim()
    {
        LaunchAnim(TRASHED_PARAM);
    }

    protected void LaunchAnim(string param)
    {
        animator.SetTrigger(param);
    }

    protected virtual void ClassicDisplay(PlayerMeleeFightComponent fightComp, PlayerMeleeFightComponent.WeaponInfo weaponInfo)
    {
        gameObject.SetActive(true);
        var inGameDesc = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag).inGameDescription;
        weaponImage.sprite = inGameDesc.inGameIcon;
        weaponName.Term = inGameDesc.inGameName;
        // Colors are set back to white on every classic display, so any tint applied elsewhere
        // does not carry over.
        weaponImage.color = Color.white;
        weaponNameText.color = Color.white;

        DisplayLevels(weaponInfo.level);
        var upgrada = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weaponInfo.weaponFlag);
        // The rarity enum is cast to int and used as the index of the visual to show in
        // rarityVisual.
        DisplayRarity((int)upgrada.rarity);
    }

    protected virtual void EmptyDisplay()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Pips whose index is below level are shown as filled. For example, level 2 over four pips
    /// gives filled, filled, empty, empty, and a level of zero or below fills none. With disableAll
    /// set, every pip is deactivated and Display is skipped.
    /// </summary>
    protected void DisplayLevels(int level, bool disableAll = false)
    {
        for (int i = 0; i < weaponLevelsUI.Count; i++)
        {
            weaponLevelsUI[i].gameObject.SetActive(!disableAll);
            if (!disableAll)
            {
                weaponLevelsUI[i].Display(i < level);
            }
        }
    }

    /// <summary>
    /// Only the visual whose index equals rarity stays active. A rarity of -1, or one at or past
    /// the array length, turns all of them off.
    /// </summary>
    protected void DisplayRarity(int rarity)
    {
        for (int i = 0; i < rarityVisual.Length; i++)
        {
            rarityVisual[i].SetActive(i == rarity);
        }

        // The empty marker is optional and shows only for the -1 rarity used by empty cards.
        if (emptyRarity)
        {
            emptyRarity.SetActive(rarity == -1);
        }
    }
}
