/*
 * Builds the text for a curse info panel. Init records the curse type, the curse's
 * GlobalDataModifier array and its status chances, sets the localized title, then calls one
 * Compute method that writes rich text into finalDescText before it is pushed to descriptionText.
 * Most values go through GetModifiedValue, which reads a handle's current value for the first
 * player's controller and applies the curse modifiers through AddOrRemoveModifiersValueToCurrent.
 * FormatModifiedValue then renders the result as "old » new", coloured green or red. The
 * weapon-based types loop over three weapon slots (normal, additional 1, additional 2), and every
 * helper switches on CurrentCurseInfoType, so Init must set the properties before anything else
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


using CYVATRAMultiplatform;

using BehaviorDesigner.Runtime;
using MovementEffects;
using Sirenix.OdinInspector;


using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Sirenix.Serialization;
using Rewired;
using Rewired.ComponentControls.Effects;

using DG.Tweening;


public class KeywordCurseInfoPanelUI : MonoBehaviour
{
	/// <summary>
	/// Selects both the title term and the Compute method in Init. ScytheDamage, CapeDamage,
	/// SpellDamage, Munition, CapeCD and ManaCost all share ComputeWeaponsInfo and only diverge
	/// later, per weapon slot.
	/// </summary>
	public enum CurseInfoType
    {
		ScytheDamage, CapeDamage, SpellDamage, ScytheChargeAttack, PierceDamage, BackstabDamage, CriticalDamage,
		Bleed, Poison, Burn, Lightning, Arcane,
		HP, Mana, FrenzyDamage, AnimaHeal, AnimaHealPure,
		Munition, CapeCD, DashCD, ManaRegen, ManaCost, Defense, AnimaSlot,
		SwapHit, VengeanceHit, DashHit, CounterHit, FirstHit
    }

	/// <summary>
	/// Title label; Init gives it one of the terms below as a localization term, not as raw text.
	/// </summary>
	public Localize titleText;
	/// <summary>
	/// Receives finalDescText once, after the Compute step has finished without throwing.
	/// </summary>
	public TextMeshProUGUI descriptionText;

	/// <summary>
	/// Title terms. Each CurseInfoType member has exactly one of these, chosen in Init's switch.
	/// </summary>
	[Magic.Helpers.I2TermAttribute]
	public string scytheTerm;
	[Magic.Helpers.I2TermAttribute]
	public string capeTerm;
	[Magic.Helpers.I2TermAttribute]
	public string spellTerm;
	[Magic.Helpers.I2TermAttribute]
	public string scytheChargeTerm;
	[Magic.Helpers.I2TermAttribute]
	public string pierceTerm;
	[Magic.Helpers.I2TermAttribute]
	public string backstabTerm;
	[Magic.Helpers.I2TermAttribute]
	public string criticalTerm;
	[Magic.Helpers.I2TermAttribute]
	public string bleedTerm;
	[Magic.Helpers.I2TermAttribute]
	public string poisonTerm;
	[Magic.Helpers.I2TermAttribute]
	public string burnTerm;
	[Magic.Helpers.I2TermAttribute]
	public string lightningTerm;
	[Magic.Helpers.I2TermAttribute]
	public string arcaneTerm;
	[Magic.Helpers.I2TermAttribute]
	public string lifeTerm;
	[Magic.Helpers.I2TermAttribute]
	public string manaTerm;
	[Magic.Helpers.I2TermAttribute]
	public string frenzyDamageTerm;
	[Magic.Helpers.I2TermAttribute]
	public string animaHealTerm;
	[Magic.Helpers.I2TermAttribute]
	public string animaHealPureTerm;
	[Magic.Helpers.I2TermAttribute]
	public string munitionTerm;
	[Magic.Helpers.I2TermAttribute]
	public string capeCDTerm;
	[Magic.Helpers.I2TermAttribute]
	public string dashCDTerm;
	[Magic.Helpers.I2TermAttribute]
	public string manaRegenTerm;
	[Magic.Helpers.I2TermAttribute]
	public string manaCostTerm;
	[Magic.Helpers.I2TermAttribute]
	public string defenseTerm;
	[Magic.Helpers.I2TermAttribute]
	public string animaSlotTerm;
	[Magic.Helpers.I2TermAttribute]
	public string SwapHitTerm;
	[Magic.Helpers.I2TermAttribute]
	public string VengeanceHitTerm;
	[Magic.Helpers.I2TermAttribute]
	public string DashHitTerm;
	[Magic.Helpers.I2TermAttribute]
	public string CounterHitTerm;
	[Magic.Helpers.I2TermAttribute]
	public string FirstHitTerm;

	/// <summary>
	/// Translated and then used as the valueFormat pattern of string.Format in the anima heal
	/// methods, so the number only appears where the translation contains "{0}".
	/// </summary>
	[Space]
	[Magic.Helpers.I2TermAttribute]
	public string healValuePrefixTerm;

	/// <summary>
	/// Shown by ComputeWeaponsInfo when no weapon slot produced any line.
	/// </summary>
	[Space]
	[Magic.Helpers.I2TermAttribute]
	public string noWeaponTerm;
	/// <summary>
	/// Bold label placed before damage values by most of the Compute methods.
	/// </summary>
	[Space]
	[Magic.Helpers.I2TermAttribute]
	public string damageTerm;
	/// <summary>
	/// Bold header of the per-weapon chance section for pierce, backstab and critical.
	/// </summary>
	[Space]
	[Magic.Helpers.I2TermAttribute]
	public string chanceTerm;
	/// <summary>
	/// Bold label for the maximum stack line of bleed and poison.
	/// </summary>
	[Space]
	[Magic.Helpers.I2TermAttribute]
	public string stackTerm;
	/// <summary>
	/// Bold label for the duration line of every infuse type.
	/// </summary>
	[Space]
	[Magic.Helpers.I2TermAttribute]
	public string durationTerm;

	/// <summary>
	/// Supplies the crit multiplier handle. It is also returned by GetEffectStatusData to match
	/// status chances for CriticalDamage.
	/// </summary>
	public CriticalStatuData critDamageData;

	/// <summary>
	/// Source of the pierce bonus damage handle.
	/// </summary>
	public IncreaseDamageMasterStrikeGameAction pierceDamageData;
	/// <summary>
	/// Its guid is matched against the player's active effects and against StatusAndChances
	/// entries.
	/// </summary>
	public GenericStatusData pierceStatusData;

	/// <summary>
	/// Source of the backstab bonus amount handle.
	/// </summary>
	public IncreaseDamageBackstabStatusGameAction backstabDamageData;
	/// <summary>
	/// Guid used exactly as pierceStatusData is, but for BackstabDamage.
	/// </summary>
	public GenericStatusData backstabStatusData;

	/// <summary>
	/// Swap, vengeance and dash data are reached through GetModifyDamageStatuData and read through
	/// its bonusDamageHandle.
	/// </summary>
	[Space]
	public SwapHitStatuData swapHitData;
	public RevengeHitStatuData vengeanceHitData;
	public DashHitStatuData dashHitData;
	/// <summary>
	/// Counter and first hit data are read directly by their own Compute methods.
	/// </summary>
	public IncreaseDamageCounterHitStatusGameAction counterHitData;

	public IncreaseDamageFirstStrikeStatusGameAction firstHitData;

	/// <summary>
	/// Each infuse type pairs a status (duration, max stack) with a health action (damage per
	/// application).
	/// </summary>
	public GenericStatusData poisonStatus;
	public Status_ModifyHealth_Action poisonDamageData;

	public GenericStatusData bleedStatus;
	public Status_ModifyHealth_Action bleedDamageData;

	public GenericStatusData burnStatus;
	public Status_ModifyHealth_Action burnDamageData;

	/// <summary>
	/// Projectile actions whose projDamages handle supplies the arcane and lightning damage values.
	/// </summary>
	public SpawnProjectileAction arcaneDamage;
	public SpawnProjectileAction lightningDamage;

	/// <summary>
	/// Set at the start of Init; the helper switches read it to pick their data and their weapon
	/// category.
	/// </summary>
	public CurseInfoType CurrentCurseInfoType { get; private set; }
	/// <summary>
	/// The modifiers applied on top of every displayed value; converted to a list on each
	/// GetModifiedValue call.
	/// </summary>
	public GlobalDataModifier[] CurseModifier { get; private set; }
	/// <summary>
	/// Read only by ComputeWeaponEffectChance, which adds the chances of the entries whose status
	/// matches.
	/// </summary>
	public List<CursesList.CurseDescriptor.StatusAndChance> StatusAndChances { get; private set; }

	/// <summary>
	/// Accumulates the description. Some Compute methods append to it with += and others replace it
	/// with =.
	/// </summary>
	private string finalDescText = "";

	/// <summary>
	/// Entry point, called once per display. The panel can be reused, because every call resets the
	/// text and re-reads all values.
	/// </summary>
	public void Init(CurseInfoType curseInfoType, GlobalDataModifier[] curseModifier, List<CursesList.CurseDescriptor.StatusAndChance> statusAndChances)
    {
		CurrentCurseInfoType = curseInfoType;
		CurseModifier = curseModifier;
		StatusAndChances = statusAndChances;

		// Clears the previous call's text, so appending methods don't stack lines from an earlier
		// curse.
		finalDescText = "";

		// Any exception thrown while setting the title or computing the text deactivates the panel
		// instead of showing partial text.
		try
		{
			switch (curseInfoType)
			{
				case CurseInfoType.ScytheDamage:
					titleText.SetTerm(scytheTerm);
					ComputeWeaponsInfo();
					break;
				case CurseInfoType.CapeDamage:
					titleText.SetTerm(capeTerm);
					ComputeWeaponsInfo();
					break;
				case CurseInfoType.SpellDamage:
					titleText.SetTerm(spellTerm);
					ComputeWeaponsInfo();
					break;
				case CurseInfoType.ScytheChargeAttack:
					titleText.SetTerm(scytheChargeTerm);
					ComputeScytheChargeAttack();
					break;
				case CurseInfoType.PierceDamage:
					titleText.SetTerm(pierceTerm);
					ComputePierceDamage();
					break;
				case CurseInfoType.BackstabDamage:
					titleText.SetTerm(backstabTerm);
					ComputeBackstabDamage();
					break;
				case CurseInfoType.CriticalDamage:
					titleText.SetTerm(criticalTerm);
					ComputeCriticalDamage();
					break;
				case CurseInfoType.Bleed:
					titleText.SetTerm(bleedTerm);
					ComputeBleed();
					break;
				case CurseInfoType.Poison:
					titleText.SetTerm(poisonTerm);
					ComputePoison();
					break;
				case CurseInfoType.Burn:
					titleText.SetTerm(burnTerm);
					ComputeBurn();
					break;
				case CurseInfoType.Lightning:
					titleText.SetTerm(lightningTerm);
					ComputeLightning();
					break;
				case CurseInfoType.Arcane:
					titleText.SetTerm(arcaneTerm);
					ComputeArcane();
					break;
				case CurseInfoType.HP:
					titleText.SetTerm(lifeTerm);
					ComputeHP();
					break;
				case CurseInfoType.Mana:
					titleText.SetTerm(manaTerm);
					ComputeMana();
					break;
				case CurseInfoType.FrenzyDamage:
					titleText.SetTerm(frenzyDamageTerm);
					ComputeFrenzyDamage();
					break;
				case CurseInfoType.AnimaHeal:
					titleText.SetTerm(animaHealTerm);
					ComputeAnimaHeal();
					break;
				case CurseInfoType.AnimaHealPure:
					titleText.SetTerm(animaHealPureTerm);
					ComputeAnimaHealPure();
					break;
				case CurseInfoType.Munition:
					titleText.SetTerm(munitionTerm);
					ComputeWeaponsInfo();
					break;
				case CurseInfoType.CapeCD:
					titleText.SetTerm(capeCDTerm);
					ComputeWeaponsInfo();
					break;
				case CurseInfoType.DashCD:
					titleText.SetTerm(dashCDTerm);
					ComputeDashCD();
					break;
				case CurseInfoType.ManaRegen:
					titleText.SetTerm(manaRegenTerm);
					ComputeManaRegen();
					break;
				case CurseInfoType.ManaCost:
					titleText.SetTerm(manaCostTerm);
					ComputeWeaponsInfo();
					break;
				case CurseInfoType.Defense:
					titleText.SetTerm(defenseTerm);
					ComputeDefense();
					break;
				case CurseInfoType.AnimaSlot:
					titleText.SetTerm(animaSlotTerm);
					ComputeAnimaSlot();
					break;
				case CurseInfoType.CounterHit:
					titleText.SetTerm(CounterHitTerm);
					ComputeCounterHit();
					break;
				case CurseInfoType.DashHit:
					titleText.SetTerm(DashHitTerm);
					ComputeDashHit();
					break;
				case CurseInfoType.FirstHit:
					titleText.SetTerm(FirstHitTerm);
					ComputeFirstHit();
					break;
				case CurseInfoType.SwapHit:
					titleText.SetTerm(SwapHitTerm);
					ComputeSwapHit();
					break;
				case CurseInfoType.VengeanceHit:
					titleText.SetTerm(VengeanceHitTerm);
					ComputeVengeanceHit();
					break;
				// Only reached by values outside the enum, which leaves the description empty.
				default:
					break;
			}

			// Still runs when a Compute method has hidden the panel (FrenzyDamage, for example),
			// so the description becomes empty text.
			descriptionText.SetText(finalDescText);
		}
		catch
        {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Lists one value per equipped weapon whose flag category matches the curse. For example, with
	/// CapeDamage the category is "SpecialAttack": if only additional slot 1 holds such a weapon,
	/// the only line appended carries the AttackSpecial input glyph. Hides the panel when the
	/// player has no melee component.
	/// </summary>
	private void ComputeWeaponsInfo()
    {
		PlayerMeleeFightComponent playerMeleeFight = null;

		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref playerMeleeFight))
        {
			// Looked up once; it drives the slot filter and, through CurrentCurseInfoType, the
			// value computed for each slot.
			string currentCurseWeaponCategory = GetCurrentWeaponCategory();

			if (playerMeleeFight.CurrentNormalWeaponFlag.GetCategory == currentCurseWeaponCategory)
			{
				string weaponInfo = GetWeaponInfoValueDependingOnInfoType(playerMeleeFight.CurrentNormalWeapon, playerMeleeFight);

				AddWeaponInput(weaponInfo, 0);
			}
			// The additional slots may be empty, hence the null checks before reading their
			// categories.
			if (playerMeleeFight.CurrentAdditional1WeaponFlag != null && playerMeleeFight.CurrentAdditional1WeaponFlag.GetCategory == currentCurseWeaponCategory)
			{
				string weaponInfo = GetWeaponInfoValueDependingOnInfoType(playerMeleeFight.CurrentAdditionalWeapon1, playerMeleeFight);

				AddWeaponInput(weaponInfo, 1);
			}
			if (playerMeleeFight.CurrentAdditional2WeaponFlag != null && playerMeleeFight.CurrentAdditional2WeaponFlag.GetCategory == currentCurseWeaponCategory)
			{
				string weaponInfo = GetWeaponInfoValueDependingOnInfoType(playerMeleeFight.CurrentAdditionalWeapon2, playerMeleeFight);

				AddWeaponInput(weaponInfo, 2);
			}

			// Also covers matching weapons that produced an empty value, such as Munition on a
			// cape without charge cooldown, because AddWeaponInput drops empty strings.
			if (finalDescText == "")
            {
				finalDescText = LocalizationManager.GetTermTranslation(noWeaponTerm);
			}
		}
		else
        {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Maps the curse type to the per-weapon value. Types not listed return "", which
	/// AddWeaponInput ignores.
	/// </summary>
	private string GetWeaponInfoValueDependingOnInfoType(PlayerMeleeFightComponent.WeaponInfo weaponInfo, PlayerMeleeFightComponent fightComp)
    {
		switch(CurrentCurseInfoType)
        {
			case CurseInfoType.CapeDamage:
			case CurseInfoType.SpellDamage:
			case CurseInfoType.ScytheDamage:
				return ComputeWeaponDamage(weaponInfo, fightComp);
			case CurseInfoType.Munition:
				return ComputeMunition(weaponInfo, fightComp);
			case CurseInfoType.CapeCD:
				return ComputeSingleCapeCD(weaponInfo, fightComp);
			case CurseInfoType.ManaCost:
				return ComputeManaCost(weaponInfo, fightComp);
        }

		return "";
    }
	/// <summary>
	/// Uses the first entry of the weapon's attack set dictionary and the first attack in it, so it
	/// shows one representative damage value per weapon.
	/// </summary>
	private string ComputeWeaponDamage(PlayerMeleeFightComponent.WeaponInfo weaponInfo, PlayerMeleeFightComponent fightComp)
    {
		AttackSetGroup asg = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag);

		return GetModifiedValue(asg.allAttackSetsData.FirstOrDefault().Value.allAttacks[0].allData.CurrentData.damageHandle, CurseModifier, "0", fightComp.controller);
	}


	/// <summary>
	/// Returns the category string compared with Flag.GetCategory. Munition and CapeCD map to
	/// "SpecialAttack", ManaCost maps to "ManaAttack", and every other type falls back to
	/// "NormalAttack".
	/// </summary>
	private string GetCurrentWeaponCategory()
    {
		switch (CurrentCurseInfoType)
		{
			case CurseInfoType.ScytheDamage:
				return "NormalAttack";
			case CurseInfoType.CapeDamage:
				return "SpecialAttack";
			case CurseInfoType.SpellDamage:
				return "ManaAttack";
			default:
				switch (CurrentCurseInfoType)
                {
					case CurseInfoType.Munition:
					case CurseInfoType.CapeCD:
						return "SpecialAttack";
					case CurseInfoType.ManaCost:
						return "ManaAttack";
                }

				return "NormalAttack";
		}
	}

	/// <summary>
	/// Appends "glyph : value" for a slot and skips empty values. A newline goes before slots 1 and
	/// 2 only when text already exists. For example, slot 0 "12" then slot 2 "30" gives the Attack
	/// line, a newline, then the AttackMana line.
	/// </summary>
	private void AddWeaponInput(string value, int weaponIndex)
	{
		if (!String.IsNullOrEmpty(value))
		{
			if (weaponIndex != 0 && !String.IsNullOrEmpty(finalDescText))
				finalDescText += "\n";

			switch (weaponIndex)
            {
				case 0:
					finalDescText += "<input=Attack category=0> : " + value;
					break;
				case 1:
					finalDescText += "<input=AttackSpecial category=0> : " + value;
					break;
				case 2:
					finalDescText += "<input=AttackMana category=0> : " + value;
					break;
			}
		}
	}


	/// <summary>
	/// Shows the damage of the normal weapon's charge attack. GetAttack(1, false) yields the set
	/// and attack indices into that weapon's attack set group. Without a melee component the text
	/// stays empty and the panel is not hidden.
	/// </summary>
	private void ComputeScytheChargeAttack()
	{
		PlayerMeleeFightComponent playerMeleeFight = null;

		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref playerMeleeFight))
		{
			AttackSetGroup asg = playerMeleeFight.GetAttackSetGroup(playerMeleeFight.CurrentNormalWeaponFlag);

			ComboData.ComboElement chargeAttack = playerMeleeFight.allNormalComboData.CurrentData.charge.GetAttack(1, false);

			finalDescText += "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
			// Indexes the attack set dictionary by the combo element's AttackSetIndex, then takes
			// the attack at AttackIndex within that set.
			finalDescText += GetModifiedValue(asg.allAttackSetsData[chargeAttack.AttackSetIndex].allAttacks[chargeAttack.AttackIndex].allData.CurrentData.damageHandle, CurseModifier, "0", playerMeleeFight.controller);
		}
	}

	/// <summary>
	/// Writes a damage line prefixed "+", then a chance section listing each weapon slot's chance
	/// of applying pierce.
	/// </summary>
	private void ComputePierceDamage()
	{
		MagicCustomController characterController = PlayerSpawner.GetFirstPlayer().controller;

		finalDescText += "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(pierceDamageData.masterStrikeBonusDamageHandle, CurseModifier, "0", characterController, "+{0}");

		StatusBehavior statusBehavior = null;
		PlayerMeleeFightComponent playerMeleeFight = null;

		if (characterController.TryGetSpecificBehavior(ref statusBehavior) && characterController.TryGetSpecificBehavior(ref playerMeleeFight))
        {
			// The header ends in a newline because AddWeaponInput adds no newline before slot 0.
			finalDescText += "\n<b>" + LocalizationManager.GetTermTranslation(chanceTerm) + "</b>\n";

			// The first active effect whose status guid matches supplies the base chances; the
			// return stops the null fallback below from adding a second set of lines.
			for(int i =0; i < statusBehavior.AllEffects.Count; i++)
            {
				if (statusBehavior.AllEffects[i].MyStatuData.GetGuid() == pierceStatusData.GetGuid())
                {
					ComputeAllWeaponEffectChance(statusBehavior.AllEffects[i], playerMeleeFight);

					return;
				}
            }

			// No active pierce effect, so every slot starts from a base chance of 0.
			ComputeAllWeaponEffectChance(null, playerMeleeFight);
		}
	}

	/// <summary>
	/// Same layout as the pierce version, using the backstab amount handle and backstab status.
	/// </summary>
	private void ComputeBackstabDamage()
	{
		MagicCustomController characterController = PlayerSpawner.GetFirstPlayer().controller;

		finalDescText += "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(backstabDamageData.backStabAmountHandle, CurseModifier, "0", characterController, "+{0}");

		StatusBehavior statusBehavior = null;
		PlayerMeleeFightComponent playerMeleeFight = null;

		if (characterController.TryGetSpecificBehavior(ref statusBehavior) && characterController.TryGetSpecificBehavior(ref playerMeleeFight))
		{
			finalDescText += "\n<b>" + LocalizationManager.GetTermTranslation(chanceTerm) + "</b>\n";

			for (int i = 0; i < statusBehavior.AllEffects.Count; i++)
			{
				if (statusBehavior.AllEffects[i].MyStatuData.GetGuid() == backstabStatusData.GetGuid())
				{
					ComputeAllWeaponEffectChance(statusBehavior.AllEffects[i], playerMeleeFight);

					return;
				}
			}

			ComputeAllWeaponEffectChance(null, playerMeleeFight);
		}
	}

	/// <summary>
	/// Multiplies the crit multiplier by 100 and formats it as a percentage; for example 1.5 shows
	/// as "150%".
	/// </summary>
	private void ComputeCriticalDamage()
	{
		MagicCustomController characterController = PlayerSpawner.GetFirstPlayer().controller;

		finalDescText += "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(critDamageData.critMultiplicatorHandle, CurseModifier, "0", characterController, "{0}%", false, 100);

		StatusBehavior statusBehavior = null;
		PlayerMeleeFightComponent playerMeleeFight = null;

		if (characterController.TryGetSpecificBehavior(ref statusBehavior) && characterController.TryGetSpecificBehavior(ref playerMeleeFight))
		{
			finalDescText += "\n<b>" + LocalizationManager.GetTermTranslation(chanceTerm) + "</b>\n";

			for (int i = 0; i < statusBehavior.AllEffects.Count; i++)
			{
				// Matches the critical effect by its runtime type rather than by status guid.
				if (statusBehavior.AllEffects[i] is CriticalStatuBehavior)
				{
					ComputeAllWeaponEffectChance(statusBehavior.AllEffects[i], playerMeleeFight);

					return;
				}
			}

			ComputeAllWeaponEffectChance(null, playerMeleeFight);
		}
	}

	/// <summary>
	/// Always emits the three slots in the order 0, 1, 2, so the chance lines follow the slot
	/// order.
	/// </summary>
	private void ComputeAllWeaponEffectChance(GenericStatusBehavior specificStatusBvh, PlayerMeleeFightComponent playerMeleeFight)
    {
		ComputeWeaponEffectChance(playerMeleeFight.CurrentNormalWeaponFlag, 0, specificStatusBvh, playerMeleeFight);
		ComputeWeaponEffectChance(playerMeleeFight.CurrentAdditional1WeaponFlag, 1, specificStatusBvh, playerMeleeFight);
		ComputeWeaponEffectChance(playerMeleeFight.CurrentAdditional2WeaponFlag, 2, specificStatusBvh, playerMeleeFight);
	}

	/// <summary>
	/// A missing slot or a "ManaAttack" weapon shows "0%". Otherwise it starts from the active
	/// effect's chance for this weapon and adds each matching StatusAndChances entry whose
	/// condition holds. For example, base 0.1 plus valid entries 0.15 and 0.05 gives 0.3, shown as
	/// "10% » 30%" in green.
	/// </summary>
	private void ComputeWeaponEffectChance(Flag weaponFlag, int weaponIndex, GenericStatusBehavior specificStatusBvh, PlayerMeleeFightComponent playerMeleeFight)
    {
		if (weaponFlag != null && weaponFlag.GetCategory != "ManaAttack")
        {
			float baseChance = 0;
			if (specificStatusBvh != null)
            {
				baseChance = specificStatusBvh.GetChanceValuesForWeapon(playerMeleeFight, weaponFlag);
			}

			float currentChance = baseChance;

			List<StatusChance> multipliers = new List<StatusChance>();

			GenericStatusData statusData = GetEffectStatusData();
			if(statusData != null)
            {
				for(int i = 0; i < StatusAndChances.Count; i++)
                {
					// Entries are matched by status guid, so several entries for the same status
					// all count.
					if (StatusAndChances[i].statusData.GetGuid() == statusData.GetGuid())
                    {
						multipliers.Add(StatusAndChances[i].chance);
					}
                }

				AttackSetGroup asg = playerMeleeFight.GetAttackSetGroup(weaponFlag);
				for (int i = 0; i < multipliers.Count; i++)
				{
					// The condition is checked against this particular weapon's attack set group,
					// so the same entry can count for one slot and not another.
					if (multipliers[i].IsConditionValid(playerMeleeFight, null, asg, weaponFlag))
                    {
						currentChance += multipliers[i].chance;
					}
				}
			}

			// Clamping happens after the sum, so 0.8 plus 0.4 displays as 100%.
			baseChance = Mathf.Clamp(baseChance, 0.0f, 1.0f);
			currentChance = Mathf.Clamp(currentChance, 0.0f, 1.0f);

			string finalVal = FormatModifiedValue(baseChance, currentChance, "0", "{0}%", false, 100);

			AddWeaponInput(finalVal, weaponIndex);
		}
		else
        {
			AddWeaponInput("0%", weaponIndex);
		}
	}

	/// <summary>
	/// Status used to filter StatusAndChances; null for types without a chance section, which skips
	/// the adding step.
	/// </summary>
	private GenericStatusData GetEffectStatusData()
    {
		switch (CurrentCurseInfoType)
        {
			case CurseInfoType.PierceDamage:
				return pierceStatusData;
			case CurseInfoType.BackstabDamage:
				return backstabStatusData;
			case CurseInfoType.CriticalDamage:
				return critDamageData;
			default:
				return null;
		}
	}

	/// <summary>
	/// Bleed and poison show duration, stack and damage; burn leaves out the stack line.
	/// </summary>
	private void ComputeBleed()
	{
		ComputeInfuse(true, true, true);
	}

	private void ComputePoison()
	{
		ComputeInfuse(true, true, true);
	}

	private void ComputeBurn()
	{
		ComputeInfuse(true, false, true);
	}

	/// <summary>
	/// Replaces the text with up to three lines. The stack and damage lines begin with "\n", so
	/// they rely on the duration line coming first.
	/// </summary>
	private void ComputeInfuse(bool displayDuration, bool displayStack, bool displayDamage)
    {
		GenericStatusData statusData = GetInfuseStatusData();
		Status_ModifyHealth_Action effectDamageData = GetInfuseDamageData();

		finalDescText = "";

		if (displayDuration)
		{
			finalDescText += "<b>" + LocalizationManager.GetTermTranslation(durationTerm) + "</b> ";
			finalDescText += GetModifiedValue(statusData.durationHandle, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
		}

		if (displayStack)
		{
			finalDescText += "\n<b>" + LocalizationManager.GetTermTranslation(stackTerm) + "</b> ";
			finalDescText += GetModifiedValue(statusData.maxStackForThisStatusHandle, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
		}

		if (displayDamage)
		{
			finalDescText += "\n<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
			// Shows the health change multiplied by -1, with reverseColor set. A raw value of -5
			// shows as "5"; if a modifier turns it into -7, then -7 < -5 colours it green, shown
			// as "5 » 7".
			finalDescText += GetModifiedValue(effectDamageData.healthValueHandle, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller, "", true, -1);
		}
	}

	/// <summary>
	/// Returns null for non-infuse types; ComputeInfuse would then throw and Init would hide the
	/// panel.
	/// </summary>
	private GenericStatusData GetInfuseStatusData()
    {
		switch (CurrentCurseInfoType)
		{
			case CurseInfoType.Poison:
				return poisonStatus;
			case CurseInfoType.Bleed:
				return bleedStatus;
			case CurseInfoType.Burn:
				return burnStatus;
			default:
				return null;
		}
	}

	private Status_ModifyHealth_Action GetInfuseDamageData()
    {
		switch (CurrentCurseInfoType)
		{
			case CurseInfoType.Poison:
				return poisonDamageData;
			case CurseInfoType.Bleed:
				return bleedDamageData;
			case CurseInfoType.Burn:
				return burnDamageData;
			default:
				return null;
		}
	}

	/// <summary>
	/// Replaces the text with a single damage line taken from the lightning projectile's damage
	/// handle.
	/// </summary>
	private void ComputeLightning()
	{
		finalDescText = "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(lightningDamage.projDamages, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
	}

	/// <summary>
	/// Same single damage line, from the arcane projectile.
	/// </summary>
	private void ComputeArcane()
	{
		finalDescText = "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(arcaneDamage.projDamages, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
	}

	private void ComputeVengeanceHit()
    {
		ComputeModifyDamageStatuData();
	}

	private void ComputeSwapHit()
	{
		ComputeModifyDamageStatuData();
	}

	private void ComputeDashHit()
	{
		ComputeModifyDamageStatuData();
	}

	private void ComputeFirstHit()
	{
		finalDescText = "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(firstHitData.bonusDamageHandle, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
	}

	private void ComputeCounterHit()
    {
		finalDescText = "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(counterHitData.bonusDamageHandle, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
	}

	/// <summary>
	/// Shared body for swap, dash and vengeance hits; the data is picked by CurrentCurseInfoType.
	/// </summary>
	private void ComputeModifyDamageStatuData()
    {
		ModifyDamageStatuData statuData = GetModifyDamageStatuData();

		finalDescText = "<b>" + LocalizationManager.GetTermTranslation(damageTerm) + "</b> ";
		finalDescText += GetModifiedValue(statuData.bonusDamageHandle, CurseModifier, "0", PlayerSpawner.GetFirstPlayer().controller);
	}

	private ModifyDamageStatuData GetModifyDamageStatuData()
    {
		switch (CurrentCurseInfoType)
		{
			case CurseInfoType.SwapHit:
				return swapHitData;
			case CurseInfoType.DashHit:
				return dashHitData;
			case CurseInfoType.VengeanceHit:
				return vengeanceHitData;
			default:
				return null;
		}
	}

	/// <summary>
	/// Shows max life with no label. Without a health manager the text stays empty.
	/// </summary>
	private void ComputeHP()
    {
		ClassicHealthManager healthManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref healthManager))
		{
			finalDescText = GetModifiedValue(healthManager.allData.CurrentData.maxLifeHandle, CurseModifier, "0", healthManager.controller);
		}
	}

	/// <summary>
	/// Shows max mana with no label; empty when the player has no ManaManager.
	/// </summary>
	private void ComputeMana()
    {
		ManaManager manaManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref manaManager))
        {
			finalDescText = GetModifiedValue(manaManager.allData.CurrentData.maxManaHandle, CurseModifier, "0", manaManager.controller);
		}
	}

	/// <summary>
	/// This type has no description; the panel is hidden instead.
	/// </summary>
	private void ComputeFrenzyDamage()
    {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the anima healing amount, formatted through the translated prefix pattern.
	/// </summary>
	private void ComputeAnimaHeal()
    {
		AnimaManager animaManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref animaManager))
		{
			finalDescText = GetModifiedValue(animaManager.data.healingAmountHandle, CurseModifier, "0", animaManager.controller, LocalizationManager.GetTermTranslation(healValuePrefixTerm));
		}
	}

	/// <summary>
	/// Same as ComputeAnimaHeal, but reads the permanent damage healing handle.
	/// </summary>
	private void ComputeAnimaHealPure()
    {
		AnimaManager animaManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref animaManager))
		{
			finalDescText = GetModifiedValue(animaManager.data.permanentDamageHealingHandle, CurseModifier, "0", animaManager.controller, LocalizationManager.GetTermTranslation(healValuePrefixTerm));
		}
	}

	/// <summary>
	/// Shows max charges only for capes whose cooldown is charge based; any other cape returns "",
	/// so its slot is skipped.
	/// </summary>
	private string ComputeMunition(PlayerMeleeFightComponent.WeaponInfo weaponInfo, PlayerMeleeFightComponent fightComp)
    {
		AttackSetGroup asg = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag);
		DACooldownHoldAttackData data = GetCapeCooldownData(fightComp, asg);

		if (data != null && data.isChargeCD)
        {
			return GetModifiedValue(data.maxCharge, CurseModifier, "0", fightComp.controller);
		}

		return "";
	}

	/// <summary>
	/// Charge-based capes show the cooldown per charge; the others show their plain cooldown. With
	/// reverseColor, going from 4 to 3.5 shows "4 sec » 3.5 sec" in green.
	/// </summary>
	private string ComputeSingleCapeCD(PlayerMeleeFightComponent.WeaponInfo weaponInfo, PlayerMeleeFightComponent fightComp)
    {
		AttackSetGroup asg = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag);
		DACooldownHoldAttackData data = GetCapeCooldownData(fightComp, asg);

		if (data != null)
        {
			if(data.isChargeCD)
			{
				return GetModifiedValue(data.cooldownByCharge, CurseModifier, "0.##", fightComp.controller, "{0} sec", true);
			}
            else
            {
				return GetModifiedValue(data.cooldownHandle, CurseModifier, "0.##", fightComp.controller, "{0} sec", true);
			}
		}

		return "";
	}

	/// <summary>
	/// Searches only the first attack set (the break ends the loop after one pass) and only its
	/// first attack. Returns the first DACooldownHoldAttackData found, or null.
	/// </summary>
	protected DACooldownHoldAttackData GetCapeCooldownData(PlayerMeleeFightComponent fight, AttackSetGroup asg)
	{
		foreach (AttackSet attackSet in asg.allAttackSetsData.Values)
		{
			foreach (AttackSubBehaviorData data in attackSet.allAttacks[0].allData.CurrentData.allPossibleSubBehaviorData)
			{
				if (data is DACooldownHoldAttackData)
					return (DACooldownHoldAttackData)data;
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Shows the dash cooldown with up to two decimals. Colours follow the default rule: an
	/// increase is green and a decrease red.
	/// </summary>
	private void ComputeDashCD()
	{
		ClassicDashHandler dashHandler = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref dashHandler))
		{
			finalDescText = GetModifiedValue(dashHandler.allData.CurrentData.cooldown, CurseModifier, "0.##", dashHandler.controller, "{0} sec");
		}
	}

	private void ComputeManaRegen()
	{
		ManaManager manaManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref manaManager))
		{
			// refillSpeed acts as the multiplier for both values, so a bonus of 2 with refillSpeed
			// 0.5 shows as "1/sec".
			finalDescText = GetModifiedValue(manaManager.allData.CurrentData.bonusManaRegenHandle, CurseModifier, "0.##", manaManager.controller, "{0}/sec", false, manaManager.allData.CurrentData.refillSpeed);
		}
	}

	/// <summary>
	/// Reads the mana cost of the first ground combo entry for this weapon. Returns "" when the
	/// mana combo data has no entry for the flag.
	/// </summary>
	private string ComputeManaCost(PlayerMeleeFightComponent.WeaponInfo weaponInfo, PlayerMeleeFightComponent fightComp)
	{
		AttackSetGroup asg = fightComp.GetAttackSetGroup(weaponInfo.weaponFlag);
		ComboData cd = fightComp.allManaComboData.GetDataDependingOnUniqueFlag(weaponInfo.weaponFlag)?.groundCombo;

		if (cd != null)
        {
			// reverseColor is set, so a lower cost shows green.
			return GetModifiedValue(cd.comboList[0].manaCostHandle, CurseModifier, "0", fightComp.controller, "", true);
		}

		return "";
	}

	/// <summary>
	/// Shows the defense value with no label; empty when the player has no health manager.
	/// </summary>
	private void ComputeDefense()
    {
		ClassicHealthManager healthManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref healthManager))
		{
			finalDescText = GetModifiedValue(healthManager.allData.CurrentData.defenseHandle, CurseModifier, "0", healthManager.controller);
		}
	}

	/// <summary>
	/// Shows the maximum anima charge count with no label; empty when the player has no
	/// AnimaManager.
	/// </summary>
	private void ComputeAnimaSlot()
    {
		AnimaManager animaManager = null;
		if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref animaManager))
		{
			finalDescText = GetModifiedValue(animaManager.data.maximumAnimaChargeHandle, CurseModifier, "0", animaManager.controller);
		}
	}

	/// <summary>
	/// Compares the handle's current value for the controller against that value with every
	/// matching curse modifier added. defaultValue matters only for percentage modifiers applied to
	/// the default. ToList on a null array throws, which Init's catch turns into a hidden panel.
	/// </summary>
	private string GetModifiedValue(HandleFloat handle, GlobalDataModifier[] modifiersToApply, string format, MagicCustomController controller, string valueFormat = "", bool reverseColor = false, float valueMultiplicator = 1)
	{
		float currentValue = handle.GetValue(controller);
		float defaultValue = handle.defaultValue;
		float newValue = currentValue;

		AddOrRemoveModifiersValueToCurrent(modifiersToApply.ToList(), ref newValue, handle.HandleName, defaultValue, handle.variableTags, true);

		return FormatModifiedValue(currentValue, newValue, format, valueFormat, reverseColor, valueMultiplicator);
	}

	/// <summary>
	/// Integer overload. The modified value is kept as a float, so percentage modifiers can yield
	/// fractions that format "0" then rounds; for example 10 with +12% gives 11.2, shown as "11".
	/// </summary>
	private string GetModifiedValue(HandleInt handle, GlobalDataModifier[] modifiersToApply, string format, MagicCustomController controller, string valueFormat = "", bool reverseColor = false, float valueMultiplicator = 1)
	{
		int currentValue = handle.GetValue(controller);
		int defaultValue = handle.defaultValue;
		float newValue = currentValue;

		AddOrRemoveModifiersValueToCurrent(modifiersToApply.ToList(), ref newValue, handle.HandleName, defaultValue, handle.variableTags, true);

		return FormatModifiedValue(currentValue, newValue, format, valueFormat, reverseColor, valueMultiplicator);
	}

	/// <summary>
	/// Returns only the formatted value when the two values are exactly equal. Otherwise it appends
	/// the new value in colour: for example 100 then 120 with format "0" gives
	/// "100&lt;color=green&gt; » 120 &lt;/color&gt;". valueMultiplicator scales both numbers before
	/// formatting.
	/// </summary>
	private string FormatModifiedValue(float value, float newValue, string format, string valueFormat, bool reverseColor, float valueMultiplicator)
    {
		string c = (value * valueMultiplicator).ToString(format);
		if(valueFormat != "")
        {
			c = string.Format(valueFormat, c);
		}

		if (newValue == value)
		{
			return c;
		}

		// An increase is green and a decrease red; reverseColor swaps them, for stats where a
		// lower number is better.
		string colorStr = "color=" + (reverseColor ? "red" : "green") + ">";
		if (newValue < value)
		{
			colorStr = "color=" + (reverseColor ? "green" : "red") + ">";
		}

		string cBis = (newValue * valueMultiplicator).ToString(format);
		if (valueFormat != "")
		{
			cBis = string.Format(valueFormat, cBis);
		}

		return c + "<" + colorStr + " » " + cBis + " </color>";
	}

	/// <summary>
	/// Applies, in order, every variable modifier whose name equals touchedVariable and whose tags
	/// pass the filter; add=false subtracts the same amounts. Order matters for multiplies on the
	/// running value: 100 with +10 and then +20% gives 132, while the reverse order gives 130.
	/// </summary>
	protected void AddOrRemoveModifiersValueToCurrent(List<GlobalDataModifier> globalModifiers, ref float currentValue, string touchedVariable, float defaultValue, List<string> neededVariableTag, bool add)
	{
		if (globalModifiers != null)
		{
			for (int gd = 0; gd < globalModifiers.Count; gd++)
			{
				for (int i = 0; i < globalModifiers[gd].modifiers.Count; i++)
				{
					GlobalDataModifier.VariableModifier vcg = globalModifiers[gd].modifiers[i];

					bool validTag = true;

					// With a null tag list no filtering happens. Otherwise every required tag must
					// be present on the handle and no excluded tag may be present; an empty
					// required list passes.
					if (neededVariableTag != null)
					{
						foreach (string tag in vcg.variableTagsFilter)
						{
							if (!neededVariableTag.Contains(tag))
							{
								validTag = false;
								break;
							}
						}

						foreach (string tag in vcg.excludeVariableTagsFilter)
						{
							if (neededVariableTag.Contains(tag))
							{
								validTag = false;
								break;
							}
						}
					}

					// The name comparison is exact and case-sensitive string equality.
					if (validTag && vcg.touchedVariable == touchedVariable)
					{
						switch (vcg.variableType)
						{
							case GlobalDataModifier.VariableModifier.VariableType.FLOAT:
								switch (vcg.floatVariable.operation)
								{
									case GlobalDataModifier.NumericOperation.ADD:

										if (add)
											currentValue += vcg.floatVariable.value;
										else
											currentValue -= vcg.floatVariable.value;
										break;

									case GlobalDataModifier.NumericOperation.MULTIPLY:
										// The percentage is taken from the handle's default, so
										// stacking these does not compound.
										if (vcg.floatVariable.applyToDefaultValue)
										{
											if (add)
												currentValue += vcg.floatVariable.value / 100f * defaultValue;
											else
												currentValue -= vcg.floatVariable.value / 100f * defaultValue;
										}
										else
										{
											// The percentage is taken from the running value, so
											// earlier modifiers in the list compound into it.
											if (add)
												currentValue += vcg.floatVariable.value / 100f * currentValue;
											else
												currentValue -= vcg.floatVariable.value / 100f * currentValue;
										}
										break;
								}
								break;
							case GlobalDataModifier.VariableModifier.VariableType.INT:
								// Only ADD is handled for integer modifiers; any other integer
								// operation leaves the value unchanged.
								switch (vcg.intVariable.operation)
								{
									case GlobalDataModifier.NumericOperation.ADD:
										if (add)
										{
											currentValue += (float)vcg.intVariable.intValue;
										}
										else
										{
											currentValue -= (float)vcg.intVariable.intValue;
										}
										break;
								}
								break;
						}
					}
				}
			}
		}
	}
}
