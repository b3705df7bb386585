/*
 * Shows one of the player's weapon slots on the HUD, with the weapon icon, a fill image for its
 * cooldown and, for charge-based cooldowns, the number of charges left. RegisterHUD binds the slot
 * to the fight component, a slot index and a weapon, then calls DisplayUI. DisplayUI subscribes to
 * weapon changes and, when registerCd is set, to added cooldowns; HideUI removes those handlers.
 * When a cooldown is added for the shown weapon, OnAddCD keeps the matching entry with the largest
 * remaining cooldown. Update then drives the fill from that entry each frame until it runs out,
 * then plays the stop animation and the ready actions. GetCooldownData rebuilds the shared
 * cooldownOnAttack list and must run before any entry is picked from it.
 */
using Magic.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponDisplayHUDData : GameData
{
    /// <summary>
    /// Run with the fight component each time the weapon becomes ready again or gets a charge back.
    /// </summary>
    public GameAction[] onWeaponRdy;
    public string cooldownStartAnim = "CDStart";
    public string cooldownStopAnim = "CDStop";
}

public class WeaponDisplayHUD : UIModule
{
    /// <summary>
    /// Rebuilt by GetCooldownData with each temporarily disabled attack whose weapon flag matches
    /// the shown weapon.
    /// </summary>
    List<PlayerMeleeFightComponent.CoolDownOnAttack> cooldownOnAttack = new List<PlayerMeleeFightComponent.CoolDownOnAttack>();

    public WeaponDisplayHUDData data;

    public Image weaponImage;
    public Image backgroundFillImage;

    public TextMeshProUGUI chargeCountText;
    public GameObject chargeCountGO;
    public Animator animator;
    public RectTransform baseCanvas;

    private PlayerMeleeFightComponent.WeaponInfo currentWeapon;
    private DACooldownHoldAttackBehavior cooldownBehavior;
    private PlayerMeleeFightComponent playerFightComponent;

    /// <summary>
    /// Selects the fight component's weapon in UpdateWeaponSprite: 0 normal, 1 and 2 additional, 3
    /// trash.
    /// </summary>
    int indexWeapon;
    /// <summary>
    /// Charges shown at the last update; -1 means there is no earlier count, so the first update
    /// never counts as a regained charge.
    /// </summary>
    int currentChargeCount = -1;
    /// <summary>
    /// When false, no cooldown handler is subscribed, and IsAttacking and the cooldown branch of
    /// OnWeaponChange are skipped.
    /// </summary>
    bool registerCd;
    PlayerMeleeFightComponent.CoolDownOnAttack bestCooldownOnAttack;

    DACooldownHoldAttackData searchDefaultData;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // DisplayUI needs playerFightComponent, which RegisterHUD assigns first. HideUI removes
        // the same handlers, so display and hide calls must alternate or handlers are added twice.
        playerFightComponent.onChangeWeapon += OnWeaponChange;

        if (registerCd)
            playerFightComponent.onAddTemporaryDisableAtk += OnAddCD;
        UpdateWeaponSprite();
        UIObjectsList.additionalWeaponsUI.Add(this);
    }
    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        if (playerFightComponent != null)
        {
            playerFightComponent.onChangeWeapon -= OnWeaponChange;

            if (registerCd)
                playerFightComponent.onAddTemporaryDisableAtk -= OnAddCD;
        }
            
        // With no tracked entry, Update treats the slot as idle when it is shown again.
        bestCooldownOnAttack = null;
        if (chargeCountGO)
            chargeCountGO.SetActive(false);
        UIObjectsList.additionalWeaponsUI.Remove(this);
    }

    public void OnWeaponChange(bool isRecycled, int weaponIndex)
    {
        // Forces a re-read of this slot's weapon, because the event is raised for any slot.
        UpdateWeaponSprite(true);
        GetCooldownData();
        if (currentWeapon != null && currentWeapon.weaponFlag != null && registerCd)
        {
            // An entry kept from another weapon would drive the wrong fill, so it is dropped.
            if (bestCooldownOnAttack != null && bestCooldownOnAttack.weaponFlag != currentWeapon.weaponFlag)
                bestCooldownOnAttack = null;

            searchDefaultData = null;
            // Only the first attack set and its first attack are checked; the first cooldown-hold
            // sub-behavior found gives the charge info shown before any cooldown starts.
            foreach (var atkSet in playerFightComponent.allAttackSetGroups.GetDataDependingOnUniqueFlag(currentWeapon.weaponFlag).allAttackSetsData.Values)
            {
                foreach (var subData in atkSet.allAttacks[0].CurrentData.allPossibleSubBehaviorData)
                {
                    if (subData is DACooldownHoldAttackData cooldownHoldData)
                    {
                        searchDefaultData = cooldownHoldData;
                        break;
                    }
                }
                break;
            }

            if (searchDefaultData != null)
            {
                chargeCountGO.SetActive(searchDefaultData.isChargeCD);
                if (searchDefaultData.isChargeCD)
                {
                    chargeCountText.SetText(searchDefaultData.maxCharge.GetValue(playerFightComponent.controller).ToString());
                }
                else
                {
                    chargeCountText.SetText("");
                }
            }
            else
                chargeCountGO.SetActive(false);

            // Lets OnAddCD pick up a cooldown already running on the new weapon.
            OnAddCD(null, currentWeapon.weaponFlag);
        }

        if (currentWeapon == null || currentWeapon.weaponFlag == null)
        {
            chargeCountGO.SetActive(false);
            bestCooldownOnAttack = null;
            backgroundFillImage.fillAmount = 0;
        }


        // Only the slot whose own weapon was recycled plays the stop animation.
        if (indexWeapon == weaponIndex && isRecycled)
        {
            animator.SetTrigger(data.cooldownStopAnim);
        }
    }

    private void OnAddCD(Attack atk, Flag weaponFlag)
    {
        // Cooldowns added for other weapons are ignored.
        if (currentWeapon == null || currentWeapon.weaponFlag != weaponFlag)
            return;

        GetCooldownData();
        if (cooldownOnAttack.Count > 0)
        {
            // Example: matching entries with cooldown 2 and 5 give the one with 5, so the fill
            // shows the longest pending wait.
            bestCooldownOnAttack = cooldownOnAttack[0];
            for (int i = 1; i < cooldownOnAttack.Count; i++)
            {
                if (cooldownOnAttack[i].cooldown > bestCooldownOnAttack.cooldown)
                    bestCooldownOnAttack = cooldownOnAttack[i];
            }

            UpdateCDForWeapon();
        }
    }

    public void RegisterHUD(PlayerMeleeFightComponent fight, PlayerMeleeFightComponent.WeaponInfo weapon, int indexWpn, bool registerCooldown)
    {
        playerFightComponent = fight;
        currentWeapon = weapon;
        indexWeapon = indexWpn;
        registerCd = registerCooldown;

        // DisplayUI reads playerFightComponent and registerCd, so the assignments above must come
        // first.
        DisplayUI(true);
        UpdateWeaponSprite();
        fight.controller.TryGetSpecificBehavior(out cooldownBehavior);
        GetCooldownData();


        // The trash slot is registered and subscribed, then hidden at once.
        if (indexWeapon == 3)
            HideUI();
    }

    public void UpdateWeaponSprite(bool forceUpdateWeapon = false)
    {
        // Without force, a weapon already set, such as the one passed to RegisterHUD, is kept.
        if (currentWeapon == null || forceUpdateWeapon)
        {
            switch (indexWeapon)
            {
                case 0: currentWeapon = playerFightComponent.CurrentNormalWeapon; break;
                case 1: currentWeapon = playerFightComponent.CurrentAdditionalWeapon1; break;
                case 2: currentWeapon = playerFightComponent.CurrentAdditionalWeapon2; break;
                case 3: currentWeapon = playerFightComponent.CurrentTrashWeapon; break;
                default: break;
            }
        }


        if (currentWeapon != null)
        {
            // A fill of 0 marks a ready weapon; an empty slot shows a full fill instead.
            backgroundFillImage.fillAmount = 0;
            weaponImage.gameObject.SetActive(true);
            weaponImage.sprite = playerFightComponent.allAttackSetGroups
                .GetDataDependingOnUniqueFlag(currentWeapon.weaponFlag).inGameDescription.inGameIcon;
        }
        else
        {
            backgroundFillImage.fillAmount = 1;
            weaponImage.gameObject.SetActive(false);
        }

        chargeCountText.SetText("");
    }

    private void UpdateCDForWeapon()
    {
        // Example: cooldown 1.5 of maxTimeCooldown 3 gives a fill of 0.5.
        float ratio = bestCooldownOnAttack.cooldown / bestCooldownOnAttack.maxTimeCooldown;
        backgroundFillImage.fillAmount = ratio;

        if (bestCooldownOnAttack.isChargeCD)
        {
            // Example: nbMaxCharge 3 with nbCurrentCharge 1 shows 2.
            int nbCharge = bestCooldownOnAttack.nbMaxCharge - bestCooldownOnAttack.nbCurrentCharge;
            // A higher count than at the last update means a charge came back, so the ready
            // feedback plays.
            if(currentChargeCount != -1 && nbCharge > currentChargeCount)
            {
                animator.SetTrigger(data.cooldownStopAnim);
                data.onWeaponRdy?.Execute(playerFightComponent);
            }

            chargeCountText.SetText(nbCharge.ToString());
            if (bestCooldownOnAttack.charges.Count > 0)
            {
                // While charges are pending, the fill follows the first one: currentTime 1 of
                // maxTimeByCharge 4 gives 0.75.
                backgroundFillImage.fillAmount = 1 - (bestCooldownOnAttack.charges[0].currentTime / bestCooldownOnAttack.maxTimeByCharge);
            }
            currentChargeCount = nbCharge;
        }
    }

    private void GetCooldownData()
    {
        cooldownOnAttack.Clear();
        if (currentWeapon == null || currentWeapon.weaponFlag == null)
            return;
        for (int i = 0; i < playerFightComponent.temporaryDisabledAttack.Count; i++)
        {
            if (playerFightComponent.temporaryDisabledAttack[i].weaponFlag == currentWeapon.weaponFlag)
            {
                cooldownOnAttack.Add(playerFightComponent.temporaryDisabledAttack[i]);
            }
        }
    }

    private bool IsAttacking()
    {
        if (!registerCd)
            return false;
        if (currentWeapon == null || currentWeapon.weaponFlag == null)
            return false;

        // While charges are pending, the charge fill wins over the attacking state.
        if (bestCooldownOnAttack != null && bestCooldownOnAttack.charges.Count > 0) 
            return false;
        for (int i = 0; i < playerFightComponent.currentAtks.Count; i++)
        {
            if (playerFightComponent.currentAtks[i].weapon == currentWeapon.weaponFlag)
                return true;          
        }

        return false;
    }
    void IsOnAtk()
    {
        backgroundFillImage.fillAmount = 1;
    }

    private void Update()
    {
        // Each frame picks one state: attacking (full fill), cooling down (fill from the tracked
        // entry) or idle.
        if (currentWeapon != null)
        {
            if (IsAttacking()) IsOnAtk();
            else if (bestCooldownOnAttack != null && (bestCooldownOnAttack.cooldown > 0 || bestCooldownOnAttack.charges.Count > 0))
                UpdateCDForWeapon();
            else
            {
                if(bestCooldownOnAttack != null)
                {
                    if (bestCooldownOnAttack.isChargeCD)
                        chargeCountText.SetText(bestCooldownOnAttack.nbMaxCharge.ToString());
                    bestCooldownOnAttack = null;
                }

                // A nonzero fill when the slot turns idle means a cooldown or attack just ended.
                // The ready feedback plays once, because the fill is set to 0 right after.
                if (backgroundFillImage.fillAmount != 0)
                {
                    animator.SetTrigger(data.cooldownStopAnim);
                    data.onWeaponRdy?.Execute(playerFightComponent);
                }
                backgroundFillImage.fillAmount = 0;
                currentChargeCount = -1;
            }
        }
    }

    public void PlayCooldownStop()
    {
        animator.SetTrigger(data.cooldownStopAnim);
    }
}
