using System;
using Rewired;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The input setup's data in its plainest form: its axis actions, the gameplay ("Default") and menu map
    /// categories with player 0's pad maps (the pad that typed actions stand for) and menu keys,
    /// player 0's map enabler rule sets that DAPauseManager switches ("MenuRule" turns
    /// the menu maps on and the gameplay maps off, "IngameRule" the gameplay maps on again), and the
    /// layout rule set that the input mapping data names, of the setup's one layout.
    /// </summary>
    public static class InputSetup
    {
        public const int DefaultCategory = 0;
        public const int MenuCategory = 1;

        /// <summary>Besides the UI's own actions, those that the menus read while they switch the menu maps on.</summary>
        private static readonly int[] MenuActions = { RewiredActions.Jump, RewiredActions.Validate, RewiredActions.Cancel, RewiredActions.Select, RewiredActions.Pause,
            RewiredActions.Skill, RewiredActions.AttackMana, RewiredActions.Interact, RewiredActions.Vertical, RewiredActions.Horizontal };

        public static void Register()
        {
            ReInput.RegisterAxisActions(RewiredActions.Horizontal, RewiredActions.Vertical, RewiredActions.RightHorizontal, RewiredActions.RightVertical,
                RewiredActions.UIHorizontal, RewiredActions.UIVertical, RewiredActions.UIZoom, RewiredActions.UIHorizontalRight, RewiredActions.UIVerticalRight);
            ReInput.RegisterMapCategory(MenuCategory);

            Player.ControllerHelper.MapHelper maps = ReInput.players.GetPlayer(0).controllers.maps;
            ControllerMap gameplayPad = maps.GetFirstMapInCategory(ControllerType.Joystick, 0, DefaultCategory);
            ControllerMap menuPad = maps.GetFirstMapInCategory(ControllerType.Joystick, 0, MenuCategory);
            foreach (InputAction action in ReInput.mapping.Actions)
            {
                bool ui = action.name.StartsWith("UI", StringComparison.Ordinal);
                if (!ui)
                {
                    gameplayPad.ReplaceOrCreateElementMap(new ElementAssignment(action.id, action.id, Pole.Positive, -1));
                }
                if (ui || Array.IndexOf(MenuActions, action.id) >= 0)
                {
                    menuPad.ReplaceOrCreateElementMap(new ElementAssignment(action.id, action.id, Pole.Positive, -1));
                }
            }
            ControllerMap menuKeys = maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, MenuCategory);
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.A, RewiredActions.UIHorizontal, Pole.Negative, -1));
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.D, RewiredActions.UIHorizontal, Pole.Positive, -1));
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.S, RewiredActions.UIVertical, Pole.Negative, -1));
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.W, RewiredActions.UIVertical, Pole.Positive, -1));
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.J, RewiredActions.UIValidate, Pole.Positive, -1));
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.K, RewiredActions.UICancel, Pole.Positive, -1));
            menuKeys.ReplaceOrCreateElementMap(new ElementAssignment(KeyCode.Escape, RewiredActions.Pause, Pole.Positive, -1));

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
