using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weapon: its attack sets by attack set type (see AttackSetTypeList), its description and the
/// modifiers that act on its hits.
/// </summary>
public class AttackSetGroup : GameData
{
    public FlagInGameDescription inGameDescription = new FlagInGameDescription();
    public Dictionary<int, AttackSet> allAttackSetsData = new Dictionary<int, AttackSet>();
    public AttackSetGroupAdditionalData[] additionnalData = new AttackSetGroupAdditionalData[0];

    /// <summary>
    /// The first attack of the normal set, else of the first set.
    /// </summary>
    private Attack GetFirstAttack()
    {
        int normal = AttackSetTypeList.GetType("Normal");
        if (allAttackSetsData.TryGetValue(normal, out AttackSet set) && set != null && set.allAttacks.Length > 0)
            return set.allAttacks[0];
        foreach (AttackSet other in allAttackSetsData.Values)
        {
            if (other != null && other.allAttacks.Length > 0)
                return other.allAttacks[0];
        }
        return null;
    }

    /// <summary>
    /// The damage of the first hit, with the modifiers, or its default value without.
    /// </summary>
    public float GetDamage(MagicCustomController controller, bool withModifiers = true)
    {
        Attack atk = GetFirstAttack();
        if (atk == null)
            return 0f;
        HandleFloat damage = atk.allData.DefaultData.damageHandle;
        return withModifiers ? damage.GetValue(controller) : damage.defaultValue;
    }

    public float GetDefaultDamage(MagicCustomController controller, bool withModifiers = false)
    {
        return GetDamage(controller, withModifiers);
    }

    /// <summary>
    /// The damage of the first hit as if the modifiers of excluded were not applied.
    /// </summary>
    public float GetFirstHitDamage(MagicCustomController controller, List<GlobalDataModifier> excluded)
    {
        Attack atk = GetFirstAttack();
        return atk == null ? 0f : atk.allData.DefaultData.damageHandle.GetValueWithoutSpecificModifiers(controller, excluded);
    }

    /// <summary>
    /// The tags of the first hit's damage handle, or a copy of them.
    /// </summary>
    public List<string> GetDamageTags(bool copy)
    {
        Attack atk = GetFirstAttack();
        if (atk == null)
            return new List<string>();
        List<string> tags = atk.allData.DefaultData.damageHandle.variableTags;
        return copy ? new List<string>(tags) : tags;
    }
}
