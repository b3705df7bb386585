/*
 * Fills a weapon detail panel from a fight component, a weapon flag, the weapon's upgrade table
 * and its level. It shows the icon, descriptions, damage, mana, cooldown, charges and rarity, and
 * builds a pooled list of modifier and status lines. In forge preview mode it works out the
 * current level and the next level side by side and appends a green "»" value wherever they
 * differ. Two lists are shared between calls: modifierForges is rebuilt from ForgeSettings on each
 * display and then receives the preview totals, and instantiateModifierLine tracks the shown
 * lines. Old lines must be released before new ones are added, and current totals must be computed
 * before preview totals are added.
 */
using System.Collections.Generic;
using I2.Loc;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static WeaponUpgradesList;

/// <summary>
/// Every serialized reference is assigned in the inspector; the optional ones (descriptions, image,
/// weapon text, keywords) are null-checked before use, while the stat texts and their row objects
/// are used unchecked.
/// </summary>
public class WeaponDetailUI : MonoBehaviour
{

    /// <summary>
    /// One entry per rarity; DisplayRarity indexes the array by the integer value of the weapon's
    /// rarity enum.
    /// </summary>
    [System.Serializable]
    public class RarityInfo
    {
        /// <summary>
        /// Object switched on only for the matching rarity; it may be left empty.
        /// </summary>
        public GameObject visual;
        /// <summary>
        /// Applied to weaponText when this rarity is shown.
        /// </summary>
        public Color textColor = Color.white;
    }

    public Localize weaponName;
    public TextMeshProUGUI weaponText;
    public Image weaponImage;
    public Localize atkDescriptionName;
    public Localize restAtkDescriptionName;
    /// <summary>
    /// A rarity value at or past the array length shows no rarity visual and leaves the weapon text
    /// color unchanged.
    /// </summary>
    public RarityInfo[] rarityVisual;
    [Space]
    public TextMeshProUGUI attackText;
    public TextMeshProUGUI manaValueText;
    public TextMeshProUGUI cooldownValueText;
    public TextMeshProUGUI chargeValueText;

    [Space]
    public GameObject attackObject;
    public GameObject manaGameobject;
    public GameObject cooldownGameobject;
    public GameObject chargeGameobject;
    [Space]
    public Transform modifierLineTransform;
    /// <summary>
    /// Optional; reset before a new weapon's lines are added and handed to each line so keyword
    /// tags can be resolved.
    /// </summary>
    public KeywordsManagerUI keywordsUI;

    [I2Term]
    public string applyStatusTerm;
    [I2Term]
    public string pourcentApplyStatusTerm;

    /// <summary>
    /// One accumulator per variable listed in ForgeSettings. CurrentValue holds the sum for the
    /// shown level and NewValue the sum for the next level in preview.
    /// </summary>
    protected List<ModifierForge> modifierForges = new List<ModifierForge>();

    /// <summary>
    /// Pooled asset instantiated once for each modifier or status line.
    /// </summary>
    public MagicAsset modifierLine;
    /// <summary>
    /// Hex color string "#FFFFFF" built from Color.white.
    /// </summary>
    protected string whiteColor = "#" + ColorUtility.ToHtmlStringRGB(Color.white);

    /// <summary>
    /// Pooled lines currently on screen; AddLine scans it for lines that differ only by color, and
    /// ReleaseModifierLine empties it.
    /// </summary>
    private List<PooledObject> instantiateModifierLine = new List<PooledObject>();

    /// <summary>
    /// Gathers the modifiers of the current level and any additional upgrade, then draws the stats
    /// and lines. When the forge preview applies, the next level's modifiers are gathered as well
    /// and compared. Example: with 4 upgrades and weaponLevel 2, the current list gets upgrades[2]
    /// and the next list gets upgrades[3]; at weaponLevel 3 there is no preview, because 3 &lt; 3
    /// is false.
    /// </summary>
    public virtual void DisplayWeapon(PlayerMeleeFightComponent fight, Flag weaponFlag, WeaponUpgradesList.WeaponInfo upgradesInfo, int weaponLevel,
        bool isInForge, bool showNextLevel, bool isEquiped, WeaponUpgradesList.UpgradeInfo additionalUpgrade = null)
    {
        // Every display step below reads this group: the name, image, damage, cooldown and first
        // attack all come from it.
        AttackSetGroup attackSetGroup = fight.GetAttackSetGroup(weaponFlag);
        DisplayNameAndDescriptionAndImage(attackSetGroup);

        List<GlobalDataModifier> currentLevelUpgradesModifier = new List<GlobalDataModifier>();
        List<GlobalDataModifier> nextLevelUpgradesModifier = new List<GlobalDataModifier>();
        // A level past the upgrades list adds no upgrade of its own. Any additional upgrade
        // stacks on the same lists for both current and next level.
        if (weaponLevel < upgradesInfo.upgrades.Length)
            currentLevelUpgradesModifier.AddRange(upgradesInfo.upgrades[weaponLevel].modifiers);
        if (additionalUpgrade != null)
        {
            currentLevelUpgradesModifier.AddRange(additionalUpgrade.modifiers);
        }

        // Preview needs the forge, the caller's request and an existing next upgrade entry; the
        // last level never previews.
        bool showNextLevelInForge = isInForge && showNextLevel && weaponLevel < upgradesInfo.upgrades.Length - 1;

        if (showNextLevelInForge)
        {
            // The next-level list holds the next upgrade plus the additional upgrade, so the
            // additional upgrade is counted on both sides of the comparison.
            nextLevelUpgradesModifier.AddRange(upgradesInfo.upgrades[weaponLevel + 1].modifiers);
            if (additionalUpgrade != null)
            {
                nextLevelUpgradesModifier.AddRange(additionalUpgrade.modifiers);
            }
        }

        // The stat rows only read the two modifier lists, so their order among themselves does not
        // matter.
        DisplayAttackDamage(attackSetGroup, fight, isEquiped, showNextLevelInForge, currentLevelUpgradesModifier, nextLevelUpgradesModifier);
        DisplayMana(fight, weaponFlag, showNextLevelInForge, currentLevelUpgradesModifier, nextLevelUpgradesModifier);
        DisplayCooldown(fight, attackSetGroup, showNextLevelInForge, currentLevelUpgradesModifier, nextLevelUpgradesModifier);

        // Cleared before any line is added, so keyword panels from the previous weapon do not
        // stay.
        if (keywordsUI)
        {
            keywordsUI.ReinitPanels();
        }

        DisplayRarity((int)upgradesInfo.rarity);

        // Must run before any AddLine call. Otherwise lines from the previous weapon stay visible
        // and are also matched as duplicates by AddLine.
        ReleaseModifierLine();

        // Fills each accumulator's CurrentValue from the current level; the preview block below
        // then adds the next level into NewValue.
        ComputeModifierForge(upgradesInfo, weaponLevel, additionalUpgrade);

        Attack firstAttack = getFirstAttack(attackSetGroup);

        // Status effects built into the first attack itself are listed first and are never
        // compared between levels.
        DisplayAllModifierForAttack(firstAttack);

        // In the forge, statuses are collected so they can be compared or listed later; outside
        // it, each becomes a line immediately. The loop condition also checks the level, so a
        // level past the table contributes no statuses.
        List<WeaponUpgradesList.UpgradeInfo.StatusAndChance> statuses = new List<WeaponUpgradesList.UpgradeInfo.StatusAndChance>();
        for (int j = 0; weaponLevel < upgradesInfo.upgrades.Length && j < upgradesInfo.upgrades[weaponLevel].statusAndChances.Length; j++)
        {
            if (isInForge)
            {
                statuses.Add(upgradesInfo.upgrades[weaponLevel].statusAndChances[j]);
            }
            else
                AddStatuFromData(upgradesInfo.upgrades[weaponLevel].statusAndChances[j].statusData, upgradesInfo.upgrades[weaponLevel].statusAndChances[j].chance, "", null);
        }

        // The additional upgrade's statuses follow the same rule: they are held back in the forge
        // and shown directly outside it.
        if (additionalUpgrade != null)
        {
            for (int j = 0; j < additionalUpgrade.statusAndChances.Length; j++)
            {
                if (isInForge)
                {
                    statuses.Add(additionalUpgrade.statusAndChances[j]);
                }
                else
                    AddStatuFromData(additionalUpgrade.statusAndChances[j].statusData, additionalUpgrade.statusAndChances[j].chance, "", null);
            }
        }

        // Equivalent to showNextLevelInForge, so this branch runs exactly when the stat rows also
        // show previews.
        if (isInForge && showNextLevel && weaponLevel + 1 < upgradesInfo.upgrades.Length)
        {
            // Next-level modifiers go into NewValue only, so CurrentValue still reflects the shown
            // level.
            for (int j = 0; j < nextLevelUpgradesModifier.Count; j++)
            {
                UpdateForgeModifier(nextLevelUpgradesModifier[j].modifiers, true);
            }
            // Only the next upgrade's own flags are counted here; the additional upgrade's flags
            // are not added to NewValue.
            UpdateForgeFlag(upgradesInfo.upgrades[weaponLevel + 1].flags, true);
            // Each accumulator falls into one case. Equal nonzero values give a plain line. A
            // nonzero current value that changes gives "current » new" in green; for example,
            // current 10 and new 15 give "+10 » +15". A zero current value with a nonzero new
            // value gives the new value in yellow on a green line. Both zero gives no line.
            for (int j = 0; j < modifierForges.Count; j++)
            {
                if (modifierForges[j].CurrentValue == modifierForges[j].NewValue && modifierForges[j].CurrentValue != 0)
                {
                    AddLine(modifierForges[j].variableTerm, overrideValue: modifierForges[j].CurrentTextValue());
                }
                else if (modifierForges[j].CurrentValue != 0)
                {
                    string colorSum = modifierForges[j].CurrentTextValue("0.##");
                    // isInForge is already true in this branch, so only a nonzero NewValue decides
                    // whether the arrow is added.
                    if (isInForge && modifierForges[j].NewValue != 0)
                        colorSum += "<color=green> » " + modifierForges[j].NewTextValue() + "</color>";
                    AddLine(modifierForges[j].variableTerm, overrideValue: colorSum);
                }
                else if (modifierForges[j].NewValue != 0)
                {
                    AddLine(modifierForges[j].variableTerm, color: "green", overrideValue: "<color=yellow>" + modifierForges[j].NewTextValue() + "</color>");
                }
            }

            // Next-level statuses, including the additional upgrade's, to compare against the
            // current list.
            List<WeaponUpgradesList.UpgradeInfo.StatusAndChance> nextStatus = new List<WeaponUpgradesList.UpgradeInfo.StatusAndChance>();
            for (int j = 0; j < upgradesInfo.upgrades[weaponLevel + 1].statusAndChances.Length; j++)
            {
                nextStatus.Add(upgradesInfo.upgrades[weaponLevel + 1].statusAndChances[j]);
            }
            if (additionalUpgrade != null)
            {
                for (int j = 0; j < additionalUpgrade.statusAndChances.Length; j++)
                {
                    nextStatus.Add(additionalUpgrade.statusAndChances[j]);
                }
            }
            // Each current status is matched to next-level entries with the same status data. An
            // equal chance gives a plain line, and a different chance gives "old » new". A status
            // with no match is shown in red as dropped. The matched entry (the last one when
            // several match) is removed, so the entries left in nextStatus are the ones new at the
            // next level.
            for (int j = 0; j < statuses.Count; j++)
            {
                bool isEquals = false;
                int index = -1;
                for (int i = 0; i < nextStatus.Count; i++)
                {
                    // A status with null data never matches and is always shown in red.
                    if (statuses[j].statusData != null && statuses[j].statusData == nextStatus[i].statusData)
                    {
                        isEquals = true;
                        if (statuses[j].chance == nextStatus[i].chance)
                        {
                            AddStatuFromData(statuses[j].statusData, statuses[j].chance, "", null);
                        }
                        else
                            AddStatuFromData(statuses[j].statusData, statuses[j].chance, "", null, newChance: nextStatus[i].chance);
                        index = i;
                    }
                }
                if (!isEquals)
                {
                    AddStatuFromData(statuses[j].statusData, statuses[j].chance, "", null, forcedColor: "red");
                }
                else
                    nextStatus.RemoveAt(index);
            }
            // Statuses that appear only at the next level are shown in green.
            for (int j = 0; j < nextStatus.Count; j++)
            {
                AddStatuFromData(nextStatus[j].statusData, nextStatus[j].chance, "", null, forcedColor: "green");
            }
        }
        else if (modifierForges.Count > 0)
        {
            for (int j = 0; j < statuses.Count; j++)
            {
                AddStatuFromData(statuses[j].statusData, statuses[j].chance, "", null);
            }
            // Only accumulators with a nonzero current value get a line. NewValue is not filled in
            // this branch, so it stays at its default of zero.
            for (int j = 0; j < modifierForges.Count; j++)
            {
                if (modifierForges[j].CurrentValue != 0)
                {
                    string colorSum = modifierForges[j].CurrentTextValue("0.##");
                    if (isInForge && modifierForges[j].NewValue != 0)
                        colorSum += "<color=green> » " + modifierForges[j].DiffTextValue("0.##") + "</color>";
                    AddLine(modifierForges[j].variableTerm, overrideValue: colorSum);
                }
            }
        }
    }

    /// <summary>
    /// Scans both the attack's added single actions and its full game-action list in CurrentData
    /// for status-applying actions. Each one becomes a status line with the given prefix, plus the
    /// optional comparison object that controls its color.
    /// </summary>
    protected void DisplayAllModifierForAttack(Attack attack, string prefix = "", WeaponInfoUI.WeaponInfoComparison weapon = null)
    {
        for (int j = 0; j < attack.allData.CurrentData.singleActionsToAdd.Count; j++)
        {
            if (attack.allData.CurrentData.singleActionsToAdd[j] is AddStatuGameAction action)
            {
                AddStatuAction(action, prefix, weapon);
            }
        }
        for (int j = 0; j < attack.allData.CurrentData.allGameActions.Length; j++)
        {
            if (attack.allData.CurrentData.allGameActions[j].assetReference is AddStatuGameAction action)
            {
                AddStatuAction(action, prefix, weapon);
            }
        }
    }
    /// <summary>
    /// Takes the first two entries of additionalInGameDescription as the attack and rest-attack
    /// description terms; a missing entry gives an empty term. The weapon name is not set here.
    /// </summary>
    protected void DisplayNameAndDescriptionAndImage(AttackSetGroup asg)
    {
        FlagInGameDescription flagIGD = asg.inGameDescription;

        if (atkDescriptionName)
        {
            atkDescriptionName.Term = flagIGD.additionalInGameDescription.Length > 0 ? flagIGD.additionalInGameDescription[0] : "";
        }

        if (restAtkDescriptionName)
        {
            restAtkDescriptionName.Term = flagIGD.additionalInGameDescription.Length > 1 ? flagIGD.additionalInGameDescription[1] : "";
        }

        if (weaponImage)
        {
            weaponImage.sprite = flagIGD.inGameIcon;
        }
    }
    /// <summary>
    /// Damage is clamped at zero. An equipped weapon shows the controller's value as it is.
    /// Otherwise the current-level modifiers are applied on top through GetModifiedValue, using the
    /// default damage for percent-of-default modifiers.
    /// </summary>
    protected void DisplayAttackDamage(AttackSetGroup asg, FightComponent fight, bool isEquiped, bool showNextLevelInForge, List<GlobalDataModifier> currentLevelUpgradesModifier, List<GlobalDataModifier> nextLevelUpgradesModifier)
    {
        float damage = Mathf.Max(asg.GetDamage(fight.controller), 0);
        float defaultDamage = Mathf.Max(asg.GetDefaultDamage(fight.controller), 0);

        string damageText = damage.ToString("0");

        if (!isEquiped)
        {
            damageText = GetModifiedValue(currentLevelUpgradesModifier, damage, "AttackData/Damage", "0", defaultDamage);
        }
        attackText.SetText(damageText);

        if (showNextLevelInForge)
        {
            // The preview starts from the group's first-hit damage, computed with the
            // current-level modifiers passed in. The next-level modifiers are then applied,
            // restricted to modifiers whose tag filters fit the group's damage tags.
            float multiDamage = Mathf.Max(asg.GetFirstHitDamage(fight.controller, currentLevelUpgradesModifier), 0);

            string newDamageText = GetModifiedValue(nextLevelUpgradesModifier, multiDamage, "AttackData/Damage", "0", defaultDamage, asg.GetDamageTags(false));

            // Compared as whole numbers: the "0" format rounds the preview, and the shown damage
            // is rounded the same way. Example: shown 12.4 and preview 14 give "12 » 14", while
            // 12.4 against 12.3 gives no arrow.
            if (int.Parse(newDamageText) != Mathf.RoundToInt(damage))
            {
                attackText.text += "<color=green>" + string.Format(" » {0} </color>", newDamageText);
            }
        }
    }
    /// <summary>
    /// Mana comes from the first entry of the weapon's ground combo. A cost of zero or less,
    /// including a weapon without a ground combo, hides the row.
    /// </summary>
    protected void DisplayMana(PlayerMeleeFightComponent fight, Flag weaponFlag, bool showNextLevelInForge, List<GlobalDataModifier> currentLevelUpgradesModifier, List<GlobalDataModifier> nextLevelUpgradesModifier)
    {
        float manaCost = GetManaCost(fight, weaponFlag);
        if (manaCost > 0)
        {
            manaGameobject.SetActive(true);
            manaValueText.SetText(manaCost.ToString("0"));
            if (showNextLevelInForge)
            {
                // The preview starts from the cost computed with the current-level modifiers
                // passed in. The next-level modifiers, filtered by the cost handle's tags, are
                // then applied, with the default cost as the base for percent-of-default
                // modifiers.
                float manaCostWithoutModifiers = GetManaCostWithoutModifiers(fight, weaponFlag, currentLevelUpgradesModifier);
                string manaText = GetModifiedValue(nextLevelUpgradesModifier, manaCostWithoutModifiers, "ComboData/manaCost", "0", GetDefaultManaCost(fight, weaponFlag), GetManaTags(fight, weaponFlag));
                // Compared as text, since both values use the "0" format; for example "20" against
                // "15" gives "20 » 15".
                if (manaText != manaValueText.text)
                {
                    manaValueText.text += "<color=green>" + string.Format(" » {0} </color>", manaText);
                }
            }
        }
        else
        {
            manaGameobject.SetActive(false);
        }

    }
    /// <summary>
    /// Uses the cooldown sub-behavior of the group's first attack. A charge-based cooldown reads
    /// cooldownByCharge and a per-use cooldown reads cooldownHandle, and the touched-variable name
    /// for the preview is chosen the same way.
    /// </summary>
    protected void DisplayCooldown(PlayerMeleeFightComponent fight, AttackSetGroup asg, bool showNextLevelInForge, List<GlobalDataModifier> currentLevelUpgradesModifier, List<GlobalDataModifier> nextLevelUpgradesModifier)
    {
        DACooldownHoldAttackData cooldownData = GetCooldownData(fight, asg);
        if (cooldownData != null)
        {

            float cooldownValue = 0;
            float defaultValue = 0;
            float cooldownValueWithoutModifiers = 0;
            if (cooldownData.isChargeCD)
            {
                cooldownValue = cooldownData.cooldownByCharge.GetValue(fight.controller);
                defaultValue = cooldownData.cooldownByCharge.defaultValue;
                cooldownValueWithoutModifiers = cooldownData.cooldownByCharge.GetValueWithoutSpecificModifiers(fight.controller, currentLevelUpgradesModifier);
            }
            else
            {
                cooldownValue = cooldownData.cooldownHandle.GetValue(fight.controller);
                defaultValue = cooldownData.cooldownHandle.defaultValue;
                cooldownValueWithoutModifiers = cooldownData.cooldownHandle.GetValueWithoutSpecificModifiers(fight.controller, currentLevelUpgradesModifier);
            }

            cooldownGameobject.SetActive(true);
            cooldownValueText.SetText(cooldownValue.ToString("0.00"));
            if (showNextLevelInForge)
            {
                string cooldownText = GetModifiedValue(nextLevelUpgradesModifier, cooldownValueWithoutModifiers
                    , cooldownData.isChargeCD ? "DACooldownHoldAttackBehavior/cooldownByCharge" : "CooldownHoldAttackData/Cooldown", "0.00", defaultValue);
                // The preview text, which is rounded to two decimals, is parsed back and compared
                // with the unrounded cooldown value.
                if (float.Parse(cooldownText) != cooldownValue)
                {
                    cooldownValueText.text += "<color=green>" + string.Format(" » {0} </color>", cooldownText);
                }
            }
        }
        else
        {
            cooldownGameobject.SetActive(false);
        }

        // Charges apply only to charge-based cooldowns; otherwise maxCharge stays 0 and the charge
        // row is hidden.
        int maxCharge = 0;
        if (cooldownData != null)
        {
            if (cooldownData.isChargeCD)
            {
                maxCharge = cooldownData.maxCharge.GetValue(fight.controller);
            }
        }

        if (maxCharge > 0)
        {
            chargeGameobject.SetActive(true);
            chargeValueText.SetText(maxCharge.ToString("0"));
            if (showNextLevelInForge)
            {
                float maxChargeWithoutModifiers = cooldownData.maxCharge.GetValueWithoutSpecificModifiers(fight.controller, currentLevelUpgradesModifier);
                string maxChargeText = GetModifiedValue(nextLevelUpgradesModifier, maxChargeWithoutModifiers, "DACooldownHoldAttackBehavior/maxCharge", "0", cooldownData.maxCharge.defaultValue);
                // Compared as whole numbers, like damage.
                if (int.Parse(maxChargeText) != Mathf.RoundToInt(maxCharge))
                {
                    chargeValueText.text += "<color=green>" + string.Format(" » {0} </color>", maxChargeText);
                }
            }
        }
        else
        {
            chargeGameobject.SetActive(false);
        }
    }
    /// <summary>
    /// Every visual is switched off first, so only the entry for this rarity stays visible.
    /// </summary>
    protected void DisplayRarity(int rarity)
    {
        for (int i = 0; i < rarityVisual.Length; i++)
        {
            if (rarityVisual[i].visual)
                rarityVisual[i].visual.SetActive(false);
        }

        if (rarity < rarityVisual.Length)
        {
            if (rarityVisual[rarity].visual)
                rarityVisual[rarity].visual.SetActive(true);

            if (weaponText)
                weaponText.color = rarityVisual[rarity].textColor;
        }
    }
    /// <summary>
    /// Uses only the action's first effect and its status chance.
    /// </summary>
    protected void AddStatuAction(AddStatuGameAction statuGameAction, string prefix, WeaponInfoUI.WeaponInfoComparison weapon, string forcedColor = null)
    {
        AddStatuFromData(statuGameAction.effect[0], statuGameAction.statusChance.chance, prefix, weapon);
    }

    /// <summary>
    /// Builds one status line. Statuses without feedback are skipped. The line color is white
    /// unless a forced color is given, or a comparison object is present.
    /// </summary>
    protected void AddStatuFromData(GenericStatusData statuData, StatusChance chance, string prefix, WeaponInfoUI.WeaponInfoComparison weapon, string forcedColor = null, StatusChance newChance = null)
    {
        if (!statuData.useStatuFeedback)
            return;

        StatusFeedbackDataList.StatuFeedbackSettings st = SingletonSerializedScriptableObject<StatusFeedbackDataList>.Instance.GetFeedbackSettings(statuData.statuFeedback);
        string feedBackColor = string.IsNullOrEmpty(forcedColor) ? "#" + ColorUtility.ToHtmlStringRGB(Color.white) : forcedColor;
        // Comparison objects take two passes. The first pass, with isInit false, records each
        // feedback term with the value 1 and keeps the default color. A later pass shows a term
        // stored as 1 in the neutral color; any other value, including a missing term read as 0,
        // gets the positive color.
        if (weapon != null)
        {
            if (weapon.isInit)
            {
                weapon.improvementDico.TryGetValue(st.feebackNameTerm, out float val);
                feedBackColor = val == 1 ? weapon.neutralColor : weapon.positiveColor;

            }
            else
                weapon.improvementDico.Add(st.feebackNameTerm, 1);
        }

        // A changed chance shows both percentages. Example: 0.25 and 0.40 give "25% <color=green>»
        // 40%</color>". A new percentage that is not greater, including one equal after rounding,
        // is colored red.
        if (chance != null && newChance != null && chance != newChance)
        {
            int chanceInPercent = Mathf.RoundToInt(chance.chance * 100);
            int newChanceInPercent = Mathf.RoundToInt(newChance.chance * 100);

            string varColor = newChanceInPercent > chanceInPercent ? "green" : "red";

            string chanceStr = string.Format("{0}% <color={2}>» {1}%</color>", chanceInPercent, newChanceInPercent, varColor);

            prefix += string.Format(LocalizationManager.GetTermTranslation(pourcentApplyStatusTerm), chanceStr);
        }
        else
            if (chance != null) prefix += string.Format(LocalizationManager.GetTermTranslation(pourcentApplyStatusTerm), Mathf.RoundToInt(chance.chance * 100).ToString() + "%");


        // A feedback tied to a keyword is shown as a <kw=...> tag that the line resolves through
        // keywordsUI; otherwise the translated feedback name is used.
        KeywordsList.KeywordInfo keyword = SingletonScriptableObject<KeywordsList>.Instance.GetKeywordInfo(st.associatedKeyword);
        string effectText = keyword == null ? LocalizationManager.GetTermTranslation(st.feebackNameTerm) : "<kw=" + keyword.keywordName + ">";
        AddLine(this.applyStatusTerm, st.useIcon ? st.iconSettings.icon : null, feedBackColor, prefix, effectText);
    }


    /// <summary>
    /// Reads the first attack of the first entry in enumeration order; at least one attack set
    /// holding one attack is assumed.
    /// </summary>
    protected Attack getFirstAttack(AttackSetGroup asg)
    {
        var enumerator = asg.allAttackSetsData.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current.Value.allAttacks[0];
    }
    /// <summary>
    /// Picks, within the first attack set, the attack at the first ground combo step's
    /// restAttackIndex; returns null when the weapon has no ground combo.
    /// </summary>
    protected Attack getRestAttack(AttackSetGroup asg, PlayerMeleeFightComponent fight, Flag weaponFlag)
    {
        var enumerator = asg.allAttackSetsData.GetEnumerator();
        enumerator.MoveNext();
        if (GetComboSetFromWeapon(fight, weaponFlag).groundCombo == null)
            return null;
        return enumerator.Current.Value.allAttacks[GetComboSetFromWeapon(fight, weaponFlag).groundCombo.comboList[0].restAttackIndex];
    }
    /// <summary>
    /// The flag category string selects the combo collection; any category not listed falls back to
    /// the normal combos.
    /// </summary>
    protected ComboSetData GetComboSetFromWeapon(PlayerMeleeFightComponent fight, Flag weaponFlag)
    {
        switch (weaponFlag.GetCategory)
        {
            case "NormalAttack":
                return fight.allNormalComboData.GetDataDependingOnUniqueFlag(weaponFlag);
            case "SpecialAttack":
                return fight.allSpecialComboData.GetDataDependingOnUniqueFlag(weaponFlag);
            case "ManaAttack":
                return fight.allManaComboData.GetDataDependingOnUniqueFlag(weaponFlag);
            default:
                return fight.allNormalComboData.GetDataDependingOnUniqueFlag(weaponFlag);
        }
    }
    /// <summary>
    /// A weapon with no ground combo costs 0, which hides the mana row in DisplayMana.
    /// </summary>
    protected float GetManaCost(PlayerMeleeFightComponent fight, Flag weaponFlag)
    {
        ComboData comboSetData = GetComboSetFromWeapon(fight, weaponFlag).groundCombo;

        if (!comboSetData)
            return 0;

        return comboSetData.comboList[0].manaCostHandle.GetValue(fight.controller);
    }
    /// <summary>
    /// Same lookup as GetManaCost, but passes the given modifiers to the cost handle.
    /// </summary>
    protected float GetManaCostWithoutModifiers(PlayerMeleeFightComponent fight, Flag weaponFlag, List<GlobalDataModifier> modifiers)
    {
        ComboData comboSetData = GetComboSetFromWeapon(fight, weaponFlag).groundCombo;

        if (!comboSetData)
            return 0;

        return comboSetData.comboList[0].manaCostHandle.GetValueWithoutSpecificModifiers(fight.controller, modifiers);
    }
    /// <summary>
    /// Base value used by percent-of-default modifiers in the mana preview.
    /// </summary>
    protected float GetDefaultManaCost(PlayerMeleeFightComponent fight, Flag weaponFlag)
    {
        ComboData comboSetData = GetComboSetFromWeapon(fight, weaponFlag).groundCombo;

        if (!comboSetData)
            return 0;

        return comboSetData.comboList[0].manaCostHandle.defaultValue;
    }
    /// <summary>
    /// A null result turns off tag filtering in AddOrRemoveModifiersValueToCurrent.
    /// </summary>
    protected List<string> GetManaTags(PlayerMeleeFightComponent fight, Flag weaponFlag)
    {
        ComboData comboSetData = GetComboSetFromWeapon(fight, weaponFlag).groundCombo;

        if (!comboSetData)
            return null;

        return comboSetData.comboList[0].manaCostHandle.variableTags;
    }
    /// <summary>
    /// Only the first attack set is checked because of the break. The first cooldown sub-behavior
    /// of its first attack is returned, or null if there is none.
    /// </summary>
    protected DACooldownHoldAttackData GetCooldownData(PlayerMeleeFightComponent fight, AttackSetGroup asg)
    {
        foreach (var item in asg.allAttackSetsData.Values)
        {
            foreach (var subData in item.allAttacks[0].allData.CurrentData.allPossibleSubBehaviorData)
            {
                if (subData is DACooldownHoldAttackData data)
                {
                    return data;
                }
            }
            break;
        }
        return null;
    }

    /// <summary>
    /// Applies matching modifiers to a copy of the value and formats it. Example: 100 with a +10
    /// addition, then a 20% multiplication not tied to the default, gives 110 and then 132, so
    /// "132". With a 20% multiplication tied to a default of 50, the result is 100 + 10 = 110.
    /// </summary>
    protected string GetModifiedValue(List<GlobalDataModifier> newModifiers, float currentValue, string touchedVariable, string format = "0", float defaultValue = -1, List<string> neededVariableTag = null)
    {
        float newValue = currentValue;
        AddOrRemoveModifiersValueToCurrent(newModifiers, ref newValue, touchedVariable, defaultValue, neededVariableTag, true);
        return (newValue).ToString(format);
    }
    /// <summary>
    /// A modifier counts only when it touches the named variable and passes the tag test. When tags
    /// are given, every include tag of the modifier must be among them and none of its exclude tags
    /// may be. Modifiers apply one after another, so a percentage on the running value depends on
    /// the earlier ones. With add false, each step subtracts.
    /// </summary>
    protected void AddOrRemoveModifiersValueToCurrent(List<GlobalDataModifier> globalModifiers, ref float currentValue,
    string touchedVariable, float defaultValue, List<string> neededVariableTag, bool add)
    {
        if (globalModifiers != null)
            for (int j = 0; j < globalModifiers.Count; j++)
            {
                for (int i = 0; i < globalModifiers[j].modifiers.Count; i++)
                {
                    GlobalDataModifier.VariableModifier variableModifier = globalModifiers[j].modifiers[i];
                    bool hasTag = true;
                    if (neededVariableTag != null)
                    {
                        foreach (var tag in variableModifier.variableTagsFilter)
                        {
                            if (!neededVariableTag.Contains(tag))
                            {
                                hasTag = false;
                                break;
                            }
                        }
                        foreach (var tag in variableModifier.excludeVariableTagsFilter)
                        {
                            if (neededVariableTag.Contains(tag))
                            {
                                hasTag = false;
                                break;
                            }
                        }
                    }
                    if (hasTag && variableModifier.touchedVariable == touchedVariable)
                    {
                        switch (variableModifier.variableType)
                        {
                            case GlobalDataModifier.VariableModifier.VariableType.Float:
                                switch (variableModifier.floatVariable.operation)
                                {
                                    case GlobalDataModifier.NumericOperation.Addition:
                                        if (add)
                                            currentValue += variableModifier.floatVariable.value;
                                        else
                                            currentValue -= variableModifier.floatVariable.value;
                                        break;
                                    case GlobalDataModifier.NumericOperation.Multiplication:
                                        // Percentages are stored as whole numbers: a value of 20
                                        // means 20% of the default or of the running value.
                                        if (variableModifier.floatVariable.applyToDefaultValue)
                                        {
                                            if (add)
                                                currentValue += variableModifier.floatVariable.value / 100 * defaultValue;
                                            else
                                                currentValue -= variableModifier.floatVariable.value / 100 * defaultValue;
                                        }
                                        else
                                        {
                                            if (add)
                                                currentValue += variableModifier.floatVariable.value / 100 * currentValue;
                                            else
                                                currentValue -= variableModifier.floatVariable.value / 100 * currentValue;
                                        }
                                        break;
                                }


                                break;

                            // Int modifiers only change the value through addition; an int
                            // multiplication is ignored here.
                            case GlobalDataModifier.VariableModifier.VariableType.Int:
                                switch (variableModifier.intVariable.operation)
                                {
                                    case GlobalDataModifier.NumericOperation.Addition:
                                        if (add)
                                            currentValue += variableModifier.intVariable.intValue;
                                        else
                                            currentValue -= variableModifier.intVariable.intValue;
                                        break;
                                }
                                break;
                        }

                    }
                }
            }
    }


    /// <summary>
    /// Takes a line from the pool. If no pooled object comes back, any created object is destroyed
    /// and nothing is added. If a shown line matches in everything except color, that line's color
    /// is reset and the new instance goes back to the pool, so duplicates collapse into one line.
    /// </summary>
    protected void AddLine(string name, Sprite sprite = null, string color = null, string prefix = "", string overrideValue = "")
    {
        var (go, po) = PoolManager.Instantiate(modifierLine, modifierLineTransform);

        if (po == null)
        {
            if (go != null)
                MagicGameObject.DestroySelf(go);
            return;
        }

        // Pooled instances may keep an earlier transform, so scale and position are reset and the
        // line is moved to the end of the list.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.SetAsLastSibling();

        for (int i = 0; i < instantiateModifierLine.Count; ++i)
        {
            var mod = instantiateModifierLine[i].GetComponent<WeaponInfoModifierLineUI>();
            if (mod != null && mod.IsSameOnDifferentColor(name, sprite, prefix, overrideValue))
            {
                mod.ChangeColor("");
                PoolManager.Release(po);
                return;
            }
        }

        WeaponInfoModifierLineUI modifier = go.GetComponent<WeaponInfoModifierLineUI>();

        modifier.SetUpModifier(name, color, sprite, prefix, overrideValue, keywordsUI);
        instantiateModifierLine.Add(po);
    }

    /// <summary>
    /// Adds each modifier's raw value to every Modifier-type accumulator whose watched variable
    /// matches. The value goes into NewValue in preview and into CurrentValue otherwise. Additions
    /// and multiplications both just accumulate, and the last operation seen decides the "%"
    /// suffix. Example: two +5 additions give 10, shown as "+10".
    /// </summary>
    protected void UpdateForgeModifier(List<GlobalDataModifier.VariableModifier> variableModifiers, bool preview = false)
    {
        for (int i = 0; i < variableModifiers.Count; i++)
        {
            for (int j = 0; j < modifierForges.Count; j++)
            {
                if (modifierForges[j].watchedVariable.watchType == ForgeSettings.ForgeVariableToWatch.WatchType.Modifier)
                {
                    if (IsTouchedVariableEquals(variableModifiers[i], modifierForges[j].watchedVariable.watchedVariable))
                    {
                        if (variableModifiers[i].variableType == GlobalDataModifier.VariableModifier.VariableType.Float)
                        {

                            if (variableModifiers[i].floatVariable.operation == GlobalDataModifier.NumericOperation.Addition)
                            {
                                if (preview)
                                    modifierForges[j].NewValue += variableModifiers[i].floatVariable.value;
                                else
                                    modifierForges[j].CurrentValue += variableModifiers[i].floatVariable.value;

                                modifierForges[j].operation = variableModifiers[i].floatVariable.operation;
                            }
                            else if (variableModifiers[i].floatVariable.operation == GlobalDataModifier.NumericOperation.Multiplication)
                            {
                                if (preview)
                                    modifierForges[j].NewValue += variableModifiers[i].floatVariable.value;
                                else
                                    modifierForges[j].CurrentValue += variableModifiers[i].floatVariable.value;

                                modifierForges[j].operation = variableModifiers[i].floatVariable.operation;
                            }
                        }
                        else if (variableModifiers[i].variableType == GlobalDataModifier.VariableModifier.VariableType.Int)
                        {
                            if (variableModifiers[i].intVariable.operation == GlobalDataModifier.NumericOperation.Addition)
                            {
                                if (preview)
                                    modifierForges[j].NewValue += variableModifiers[i].intVariable.intValue;
                                else
                                    modifierForges[j].CurrentValue += variableModifiers[i].intVariable.intValue;

                                modifierForges[j].operation = variableModifiers[i].intVariable.operation;
                            }
                            else if (variableModifiers[i].intVariable.operation == GlobalDataModifier.NumericOperation.Multiplication)
                            {
                                // Int multiplications accumulate floatValue, not intValue.
                                if (preview)
                                    modifierForges[j].NewValue += variableModifiers[i].intVariable.floatValue;
                                else
                                    modifierForges[j].CurrentValue += variableModifiers[i].intVariable.floatValue;

                                modifierForges[j].operation = variableModifiers[i].intVariable.operation;
                            }
                        }

                    }
                }

            }
        }
    }

    /// <summary>
    /// Counts how often each watched flag appears; a flag listed twice adds 2.
    /// </summary>
    protected void UpdateForgeFlag(Flag[] flags, bool preview = false)
    {
        for (int i = 0; i < flags.Length; i++)
        {
            for (int j = 0; j < modifierForges.Count; j++)
            {
                if (modifierForges[j].watchedVariable.watchType == ForgeSettings.ForgeVariableToWatch.WatchType.Flag)
                {
                    if (flags[i] == modifierForges[j].watchedVariable.flagToWatch)
                    {
                        if (preview)
                            modifierForges[j].NewValue += 1;
                        else
                            modifierForges[j].CurrentValue += 1;
                    }
                }

            }
        }
    }

    /// <summary>
    /// The touched variable must be equal. A watched entry with tag filters also requires the
    /// modifier's filters to contain all of them, while a watched entry without filters matches any
    /// tags.
    /// </summary>
    private bool IsTouchedVariableEquals(GlobalDataModifier.VariableModifier variableModifier1, GlobalDataModifier.VariableModifier variableModifier2)
    {
        if ((variableModifier1.touchedVariable.Equals(variableModifier2.touchedVariable)) == false)
            return false;

        if (variableModifier2.variableTagsFilter.Count > 0 && (variableModifier1.variableTagsFilter.ContainsAllOf(variableModifier2.variableTagsFilter)) == false)
            return false;

        return true;
    }

    /// <summary>
    /// Rebuilds the accumulators from ForgeSettings with zero values, then adds only the upgrade at
    /// weaponLevel. The additional upgrade is counted only inside that match, so a level outside
    /// the table leaves every value at zero.
    /// </summary>
    protected void ComputeModifierForge(WeaponUpgradesList.WeaponInfo upgradeInfos, int weaponLevel, WeaponUpgradesList.UpgradeInfo additionalUpgrade = null)
    {
        modifierForges.Clear();
        foreach (ForgeSettings.ForgeVariableToWatch item in SingletonScriptableObject<ForgeSettings>.Instance.watchedVariable)
        {
            modifierForges.Add(new WeaponDetailUI.ModifierForge(item, item.variableTerm));
        }

        for (int i = 0; i < upgradeInfos.upgrades.Length; i++)
        {
            if (i == weaponLevel)
            {
                for (int j = 0; j < upgradeInfos.upgrades[i].modifiers.Length; j++)
                {
                    UpdateForgeModifier(upgradeInfos.upgrades[i].modifiers[j].modifiers);
                }
                UpdateForgeFlag(upgradeInfos.upgrades[i].flags);

                if (additionalUpgrade != null)
                {
                    for (int j = 0; j < additionalUpgrade.modifiers.Length; j++)
                    {
                        UpdateForgeModifier(additionalUpgrade.modifiers[j].modifiers);
                    }
                    UpdateForgeFlag(additionalUpgrade.flags);
                }
            }
        }

    }


    /// <summary>
    /// Each line is detached from the panel before it goes back to the pool. Null entries are
    /// skipped, and the list is cleared afterwards.
    /// </summary>
    protected void ReleaseModifierLine()
    {
        for (int i = 0; i < instantiateModifierLine.Count; ++i)
        {
            if (instantiateModifierLine[i] != null)
            {
                instantiateModifierLine[i].transform.SetParent(null);
                PoolManager.Release(instantiateModifierLine[i]);
            }
        }
        instantiateModifierLine.Clear();
    }

    /// <summary>
    /// Accumulator for one watched forge variable: the total for the shown level, the preview
    /// total, and how to format both.
    /// </summary>
    public class ModifierForge
    {
        public ForgeSettings.ForgeVariableToWatch watchedVariable;
        public GlobalDataModifier.NumericOperation operation;
        public string editorName;
        public string variableTerm;

        public float defaultValue;
        private float currentValue;
        /// <summary>
        /// Unless negative values are allowed, the magnitude is returned, so -5 reads as 5.
        /// </summary>
        public float CurrentValue
        {
            get { return watchedVariable.allowNegativeValue == false ? Mathf.Abs(currentValue) : currentValue; }
            set { currentValue = value; }
        }
        /// <summary>
        /// Without percentage display, a "+" is added to positive values and "%" follows when the
        /// last operation was a multiplication; for example 15 gives "+15%". With percentage
        /// display the value is multiplied by 100, so 0.15 gives "+ 15%" when keepThePlusSign is
        /// set. An empty format uses the default number formatting.
        /// </summary>
        public string CurrentTextValue(string format = "")
        {
            string value = "";
            if (watchedVariable.displayAsPercentage == false)
            {
                if (CurrentValue > 0)
                {
                    value = "+" + CurrentValue.ToString(format);
                }
                else
                    value = CurrentValue.ToString(format);

                return value + GetPourcentIfNeeded();
            }
            else
            {
                value = ((watchedVariable.keepThePlusSign) ? "+ " : "") + (CurrentValue * 100).ToString(format) + "%";
            }
            return value;
        }
        private float newValue;
        public float NewValue
        {
            get { return watchedVariable.allowNegativeValue == false ? Mathf.Abs(newValue) : newValue; }
            set { newValue = value; }
        }
        /// <summary>
        /// Same formatting as CurrentTextValue, except that percentage display never adds a plus
        /// sign.
        /// </summary>
        public string NewTextValue(string format = "")
        {
            string value = "";
            if (watchedVariable.displayAsPercentage == false)
            {
                if (NewValue > 0)
                {
                    value = "+" + NewValue.ToString(format);
                }
                else
                    value = NewValue.ToString(format);
                return value + GetPourcentIfNeeded();
            }
            else
            {
                value = ((NewValue) * 100).ToString(format) + "%";
            }
            return value;
        }
        /// <summary>
        /// Adds the raw stored values before taking the magnitude, so current -3 and new 5 give
        /// "+2". No "%" suffix is added.
        /// </summary>
        public string DiffTextValue(string format = "")
        {
            float value = currentValue + newValue;
            if (watchedVariable.allowNegativeValue == false)
                value = Mathf.Abs(value);
            if (value > 0)
                return "+" + value.ToString(format);
            else
                return value.ToString(format);
        }

        /// <summary>
        /// Applies only to the non-percentage display paths.
        /// </summary>
        private string GetPourcentIfNeeded()
        {
            if (operation == GlobalDataModifier.NumericOperation.Multiplication)
            {
                return "%";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Both values start at zero, and operation keeps its default until UpdateForgeModifier
        /// sets it.
        /// </summary>
        public ModifierForge(ForgeSettings.ForgeVariableToWatch watch, string term)
        {
            this.editorName = watch.debugName;
            this.watchedVariable = watch;
            this.variableTerm = term;
        }
    }

}
