using Rewired;

namespace Host
{
    /// <summary>
    /// The input setup's data in its plainest form: its axis actions, the gameplay ("Default") and menu map
    /// categories, player 0's map enabler rule sets that DAPauseManager switches ("MenuRule" turns
    /// the menu maps on and the gameplay maps off, "IngameRule" the gameplay maps on again), and the
    /// layout rule set that the input mapping data names, of the setup's one layout.
    /// </summary>
    public static class InputSetup
    {
        public const int DefaultCategory = 0;
        public const int MenuCategory = 1;

        public static void Register()
        {
            ReInput.RegisterAxisActions(RewiredActions.Horizontal, RewiredActions.Vertical, RewiredActions.RightHorizontal, RewiredActions.RightVertical,
                RewiredActions.UIHorizontal, RewiredActions.UIVertical, RewiredActions.UIZoom, RewiredActions.UIHorizontalRight, RewiredActions.UIVerticalRight);
            ReInput.RegisterMapCategory(MenuCategory);

            ControllerMapEnabler enabler = ReInput.players.GetPlayer(0).controllers.maps.mapEnabler;
            enabler.ruleSets.Add(RuleSet("MenuRule", new ControllerMapEnabler.Rule { categoryId = MenuCategory },
                new ControllerMapEnabler.Rule { categoryId = DefaultCategory, enable = false }));
            enabler.ruleSets.Add(RuleSet("IngameRule", new ControllerMapEnabler.Rule { categoryId = DefaultCategory }));

            ControllerMapLayoutManager.RuleSet layout = new ControllerMapLayoutManager.RuleSet { tag = "Default" };
            layout.rules.Add(new ControllerMapLayoutManager.Rule { layoutId = 0 });
            ReInput.RegisterLayoutRuleSet(layout);
        }

        private static ControllerMapEnabler.RuleSet RuleSet(string tag, params ControllerMapEnabler.Rule[] rules)
        {
            ControllerMapEnabler.RuleSet ruleSet = new ControllerMapEnabler.RuleSet { tag = tag };
            ruleSet.rules.AddRange(rules);
            return ruleSet;
        }
    }
}
