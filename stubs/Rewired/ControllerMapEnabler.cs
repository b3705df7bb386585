// Stand-in for Rewired: a player's map enabler; keeps its rule sets and their enabled states (the input setup's maps are not shipped, so Apply changes no map).
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerMapEnabler
    {
        public class RuleSet
        {
            public string tag;
            public bool enabled = true;
        }

        public bool enabled { get; set; }
        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        /// <summary>
        /// Would enable or disable the player's maps by the rule sets in force; the input setup
        /// that holds the maps is not part of the game, so no map changes.
        /// </summary>
        public void Apply()
        {
        }
    }
}
