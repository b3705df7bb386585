// Stand-in for Rewired: a player's map enabler; when enabled, Apply runs the rules of its enabled rule sets, each enabling or disabling the player's maps of one map category.
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerMapEnabler
    {
        public class Rule
        {
            public bool enable = true;
            public int categoryId;
        }

        public class RuleSet
        {
            public string tag;
            public bool enabled = true;
            public List<Rule> rules { get; } = new List<Rule>();
        }

        private readonly IEnumerable<ControllerMap> maps;

        internal ControllerMapEnabler(IEnumerable<ControllerMap> maps)
        {
            this.maps = maps;
        }

        public bool enabled { get; set; }
        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        /// <summary>The rule sets in order, a later rule winning over an earlier one on the same maps.</summary>
        public void Apply()
        {
            if (!enabled)
            {
                return;
            }
            foreach (RuleSet ruleSet in ruleSets)
            {
                if (ruleSet == null || !ruleSet.enabled)
                {
                    continue;
                }
                foreach (Rule rule in ruleSet.rules)
                {
                    foreach (ControllerMap map in maps)
                    {
                        if (map.categoryId == rule.categoryId)
                        {
                            map.enabled = rule.enable;
                        }
                    }
                }
            }
        }
    }
}
