// Stand-in for Rewired: a player's layout manager; Apply enables the player's maps of the layouts that its rule sets name and disables the others, then runs the map enabler.
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerMapLayoutManager
    {
        public class Rule
        {
            public int layoutId;
        }

        public class RuleSet
        {
            public string tag;
            public List<Rule> rules { get; } = new List<Rule>();
        }

        private readonly IEnumerable<ControllerMap> maps;
        private readonly ControllerMapEnabler mapEnabler;

        internal ControllerMapLayoutManager(IEnumerable<ControllerMap> maps, ControllerMapEnabler mapEnabler)
        {
            this.maps = maps;
            this.mapEnabler = mapEnabler;
        }

        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        public void Apply()
        {
            foreach (ControllerMap map in maps)
            {
                map.enabled = ruleSets.Exists(ruleSet => ruleSet != null && ruleSet.rules.Exists(rule => rule.layoutId == map.layoutId));
            }
            mapEnabler.Apply();
        }
    }
}
