using System.Collections.Generic;

/// <summary>
/// Rules that change how the hero moves, while they are in activeRules.
/// </summary>
public class SpecialRules : SingletonNoEdit<SpecialRules>
{
    public enum RuleType
    {
        /// <summary>Up and down are swapped.</summary>
        INVERSY,
        WalkOnRoof
    }

    public List<RuleType> activeRules = new List<RuleType>();

    public bool IsRuleActive(RuleType rule)
    {
        return activeRules.Contains(rule);
    }
}
