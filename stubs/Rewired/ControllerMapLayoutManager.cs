// Stand-in for Rewired: a player's layout manager; keeps the rule sets it was given (the input setup's layouts are not shipped, so Apply changes no map).
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerMapLayoutManager
    {
        public class RuleSet
        {
            public string tag;
        }

        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        /// <summary>
        /// Would load the layouts that the rule sets name; the input setup that holds them is not
        /// part of the game, so no map changes.
        /// </summary>
        public void Apply()
        {
        }
    }
}
