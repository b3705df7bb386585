/*
 * Fills a weapon detail panel for a weapon flag and level: names, icon, damage, mana cost,
 * cooldown, max charges, level pips, rarity, statuses, forge modifiers, price and category icon. A
 * caller-owned WeaponInfoComparison carries values from one DisplayWith call to the next. The
 * first call records each value with the neutral color. Later calls color each value against the
 * recorded one, then store the new value. When computeForgeModifier is set and the level is above
 * zero, that level's upgrade modifiers are applied to the base stats before they are shown.
 * DisplayEmpty shows a placeholder with only a sprite and terms.
 */
using I2.Loc;
using Magic.Helpers;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponInfoUI : WeaponDetailUI
{
    [I2Term]
    public string statTerm;
    [I2Term]
    public string manaTerm;
    [I2Term]
    public string cooldownTerm;
    [I2Term]
    public string chargeTerm;
    [I2Term]
    public string weaponAttackTerm;

    public Localize descriptionName;

    public GameObject inputPanel;

    public GameObject priceHolder;
    public GameObject priceImageGO;
    public TextMeshProUGUI priceText;

    public GameObject[] weaponType;


    /// <summary>
    /// Keeps values between DisplayWith calls so that one weapon can be compared with the one shown
    /// before; isInit becomes true after the first call.
    /// </summary>
    public class WeaponInfoComparison
    {
        public float atk;
        public float mana;
        /// <summary>
        /// Forge modifier values by variable term, recorded only on the first call and used
        /// afterwards as the comparison baseline.
        /// </summary>
        public Dictionary<string, float> improvementDico = new Dictionary<string, float>();
        /// <summary>
        /// Status feedback ids recorded on the first call; statuses missing from this list are
        /// later shown in green.
        /// </summary>
        public List<int> statusList = new List<int>();
        public bool isInit;
        public string neutralColor;
        public string positiveColor;
        public string negativeColor;
    }

    private WeaponInfoComparison currentWeaponInfo;

    public List<WeaponLevelUI> weaponLevelsUI = new List<WeaponLevelUI>();

    public void DisplayEmpty(Sprite sprite, string weaponTitleTerm, string weaponDescTerm)
    {
        ReleaseModifierLine();
        keywordsUI.ReinitPanels();
        
        // Zero values hide the cooldown, mana, charge and price objects and unlock no level pips.
        DisplayCooldownGO(0, null);
        DisplayChargeGO(0, null);
        DisplayManaGO(0, null);
        DisplayLevels(0);
        DisplayRarity(0);
        DisplayPrice(0);

        attackObject?.SetActive(false);

        if (weaponName)
            weaponName.Term = weaponTitleTerm;
        if (descriptionName)
            descriptionName.Term = weaponDescTerm;
        if (weaponImage)
            weaponImage.sprite = sprite;
        inputPanel.SetActive(false);
        gameObject.SetActive(true);
    }

    public void DisplayWith(PlayerMeleeFightComponent fight, Flag weaponFlag, int weaponLevel, ref WeaponInfoComparison weaponInfo, bool displayInput = false, float price = 0, bool computeForgeModifier = false)
    {
        ReleaseModifierLine();
        keywordsUI.ReinitPanels();

        var atkData = fight.GetAttackSetGroup(weaponFlag)?.inGameDescription;

        if (weaponName)
            weaponName.Term = atkData.inGameName;
        if (descriptionName)
            descriptionName.Term = atkData.inGameDescription;
        if (atkDescriptionName)
            atkDescriptionName.Term = atkData.additionalInGameDescription.Length > 0 ? atkData.additionalInGameDescription[0] : "";
        if (restAtkDescriptionName)
            restAtkDescriptionName.Term = atkData.additionalInGameDescription.Length > 1 ? atkData.additionalInGameDescription[1] : "";
        if (weaponImage)
            weaponImage.sprite = atkData.inGameIcon;

        modifierLineTransform.DetachChildren();
        currentWeaponInfo = weaponInfo;
        attackObject?.SetActive(true);

        //base stat value
        List<GlobalDataModifier> forgeModifiers = new List<GlobalDataModifier>();
        var atkSetGroup = fight.GetAttackSetGroup(weaponFlag);
        var wp_UpgradeList = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weaponFlag);
        // Upgrade modifiers are applied only for levels 1 through upgrades.Length - 1; level 0
        // keeps the base values.
        if (computeForgeModifier && weaponLevel > 0 && weaponLevel < wp_UpgradeList.upgrades.Length)
        {
            forgeModifiers.AddRange(wp_UpgradeList.upgrades[weaponLevel].modifiers);
        }

        // Damage is clamped at 0 before it is compared or shown.
        float atk = Mathf.Max(atkSetGroup.GetDamage(fight.controller, false), 0);

        string color = "#" + currentWeaponInfo.neutralColor;
        if (computeForgeModifier && weaponLevel > 0)
            AddOrRemoveModifiersValueToCurrent(forgeModifiers, ref atk, "AttackData/Damage", atkSetGroup.GetDefaultDamage(fight.controller, false), atkSetGroup.GetDamageTags(false), true);
        if (weaponInfo.isInit)
        {
            // Example: recorded atk 20 and new atk 25 give the positive color, and 25 becomes the
            // baseline for the next call.
            color = GetColorFromComparison(atk, weaponInfo.atk);
            weaponInfo.atk = atk;
        }
        else
        {
            weaponInfo.atk = atk;
            color = currentWeaponInfo.neutralColor;

        }

        attackText.SetText("<color=" + color + ">" + atk.ToString("0") + "</color>");


        //base mana
        float manaCost = GetManaCost(fight, weaponFlag);
        if (computeForgeModifier && weaponLevel > 0)
            AddOrRemoveModifiersValueToCurrent(forgeModifiers, ref manaCost, "ComboData/manaCost", GetDefaultManaCost(fight, weaponFlag), GetManaTags(fight, weaponFlag), true);
        if (weaponInfo.isInit)
        {
            color = GetColorFromComparison(manaCost, weaponInfo.mana);
            weaponInfo.mana = manaCost;
        }
        else
        {
            weaponInfo.mana = manaCost;
            color = currentWeaponInfo.neutralColor;

        }

        // A mana cost of 0 or less hides the mana object.
        DisplayManaGO(manaCost, color);


        DACooldownHoldAttackData cooldownBehaviorDatadata = GetCooldownData(fight, atkSetGroup);

        float cooldown = 0;
        HandleFloat handleUsed = null;
        if (cooldownBehaviorDatadata != null)
        {
            // Charge-based cooldowns show the time per charge, others the plain cooldown; both are
            // evaluated for the player's controller.
            if (!cooldownBehaviorDatadata.isChargeCD)
                handleUsed = cooldownBehaviorDatadata.cooldownHandle;
            else
                handleUsed = cooldownBehaviorDatadata.cooldownByCharge;
            cooldown = handleUsed.GetValue(fight.controller);
        }

        // The forge path string matches the handle chosen above, and the handle's default value
        // and tags are passed with it.
        if (computeForgeModifier && weaponLevel > 0 && cooldownBehaviorDatadata != null)
            AddOrRemoveModifiersValueToCurrent(forgeModifiers, ref cooldown,
                cooldownBehaviorDatadata.isChargeCD ? "DACooldownHoldAttackBehavior/cooldownByCharge" : "CooldownHoldAttackData/Cooldown",
                handleUsed.defaultValue, handleUsed.variableTags, true);

        //base charge
        float maxCharge = cooldownBehaviorDatadata != null ? (cooldownBehaviorDatadata.isChargeCD ? cooldownBehaviorDatadata.maxCharge.GetValue(fight.controller) : 0) : 0;
        if (computeForgeModifier && weaponLevel > 0 && maxCharge > 0 && cooldownBehaviorDatadata != null)
            AddOrRemoveModifiersValueToCurrent(forgeModifiers, ref maxCharge, "DACooldownHoldAttackBehavior/maxCharge",
                cooldownBehaviorDatadata != null ? cooldownBehaviorDatadata.maxCharge.defaultValue : 0, cooldownBehaviorDatadata != null ? cooldownBehaviorDatadata.maxCharge.variableTags : null, true);

        // Cooldown and charges reuse the color left from the mana comparison; they get no
        // comparison of their own.
        DisplayCooldownGO(cooldown, color);
        DisplayChargeGO(maxCharge, color);


        DisplayLevels(weaponLevel);
        DisplayRarity((int)wp_UpgradeList.rarity);

        var mainAtk = getFirstAttack(atkSetGroup);

        DisplayAllModifierForAttack(mainAtk, "", weaponInfo);
        // Statuses are listed only when the level indexes an existing upgrade.
        if (weaponLevel < wp_UpgradeList.upgrades.Length)
        {
            for (int j = 0; j < wp_UpgradeList.upgrades[weaponLevel].statusAndChances.Length; j++)
            {
                if (weaponInfo.isInit)
                {
                    // Statuses already present on the first shown weapon keep the default color;
                    // new ones are shown in green.
                    if (weaponInfo.statusList.Contains(wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].statusData.statuFeedback))
                    {
                        AddStatuFromData(wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].statusData, wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].chance, "", null);
                    }
                    else
                    {
                        AddStatuFromData(wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].statusData, wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].chance, "", null, "green");
                    }
                }
                else
                {
                    AddStatuFromData(wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].statusData, wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].chance, "", null);
                    weaponInfo.statusList.Add(wp_UpgradeList.upgrades[weaponLevel].statusAndChances[j].statusData.statuFeedback);
                }
            }
        }
        ComputeModifierForge(wp_UpgradeList, weaponLevel, null);
        // Each forge value is compared with the first call's value for its term, using 0 when the
        // term is absent; a zero value adds no line.
        for (int j = 0; j < modifierForges.Count; j++)
        {
            if (weaponInfo.isInit)
            {
                float wi = 0;
                weaponInfo.improvementDico.TryGetValue(modifierForges[j].variableTerm, out wi);
                color = GetColorFromComparison(modifierForges[j].CurrentValue, wi);
            }
            else
            {
                if (!weaponInfo.improvementDico.ContainsKey(modifierForges[j].variableTerm))
                    weaponInfo.improvementDico.Add(modifierForges[j].variableTerm, modifierForges[j].CurrentValue);
                color = currentWeaponInfo.neutralColor;
            }
            if (modifierForges[j].CurrentValue != 0)
            {
                string computedTerm = modifierForges[j].variableTerm;
                string displayValue = modifierForges[j].CurrentTextValue("");
                AddLine(computedTerm, null, color, "", displayValue);
            }
        }

        DisplayPrice(price);

        if(weaponType != null)
        {
            // All type icons are hidden first, so at most one stays active below.
            for (int i = 0; i < weaponType.Length; i++)
            {
                weaponType[i]?.SetActive(false);
            }
            GameObject typeObj;
            // Category selects the icon index: 0 NormalAttack, 1 SpecialAttack, 2 ManaAttack; any
            // other category shows none.
            switch (weaponFlag.GetCategory)
            {
                case "NormalAttack":
                    typeObj = weaponType[0];
                    if (typeObj != null)
                        typeObj.SetActive(true);
                    break;
                case "SpecialAttack":
                    typeObj = weaponType[1];
                    if (typeObj != null)
                        typeObj.SetActive(true);
                    break;
                case "ManaAttack":
                    typeObj = weaponType[2];
                    if (typeObj != null)
                        typeObj.SetActive(true);
                    break;
                default:
                    break;
            }
        }


        inputPanel.SetActive(displayInput);

        gameObject.SetActive(true);
        // Set last, so every comparison made in this call still used the earlier weapon's values.
        weaponInfo.isInit = true;
    }

    private void DisplayManaGO(float mana, string color)
    {
        if (mana > 0)
        {
            manaGameobject.SetActive(true);
            manaValueText.SetText("<color=" + color + ">" + mana.ToString("0") + "</color>");
        }
        else
        {
            manaGameobject.SetActive(false);
        }
    }

    private void DisplayChargeGO(float charge, string color)
    {

        if (charge > 0)
        {
            chargeGameobject.SetActive(true);
            chargeValueText.SetText("<color=" + color + ">" + charge.ToString("0") + "</color>");
        }
        else
        {
            chargeGameobject.SetActive(false);
        }
    }

    private void DisplayCooldownGO(float cooldown, string color)
    {

        if (cooldown > 0)
        {
            cooldownGameobject.SetActive(true);
            // One decimal with a seconds suffix, e.g. 2.34 shows "2.3 s".
            cooldownValueText.SetText("<color=" + color + ">" + cooldown.ToString("0.0") + "</color> s");
        }
        else
        {
            cooldownGameobject.SetActive(false);
        }
    }

    private void DisplayLevels(int level)
    {
        for (int k = 0; k < weaponLevelsUI.Count; k++)
        {
            // Pips with an index below the level are unlocked, e.g. level 2 unlocks pips 0 and 1.
            weaponLevelsUI[k].Display(level > k);
        }
    }

    private void DisplayRarity(int rarity)
    {
        for (int k = 0; k < rarityVisual.Length; k++)
        {
            // Only the visual at the rarity index stays active, and the weapon text takes that
            // rarity's text color.
            rarityVisual[k]?.visual?.SetActive(k == rarity);
            if (k == rarity && weaponText != null)
                weaponText.color = rarityVisual[k].textColor;
        }
    }

    private void DisplayPrice(float price)
    {
        if(price > 0)
        {
            if(priceHolder)
                priceHolder.SetActive(true);
            priceText.SetText(price.ToString(""));
        }
        else
        {
            if (priceHolder)
                priceHolder.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        ReleaseModifierLine();
    }

    /// <summary>
    /// Higher is positive, equal is neutral and lower is negative, and this rule is the same for
    /// every stat, mana cost and cooldown included.
    /// </summary>
    string GetColorFromComparison(float valueToTest, float previousWeaponValue)
    {
        if (valueToTest > previousWeaponValue)
        {
            return currentWeaponInfo.positiveColor;
        }
        if (valueToTest == previousWeaponValue)
        {
            return currentWeaponInfo.neutralColor;
        }

        return currentWeaponInfo.negativeColor;
    }
}
