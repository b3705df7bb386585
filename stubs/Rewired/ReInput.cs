// Stand-in for Rewired: the input system's entry point; its players, controllers and actions, and the feed through which the host sets the input frame by frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public class PlayerHelper
        {
            private readonly List<Player> players = new List<Player> { new Player(0, "Player0") };

            public IList<Player> Players => players.AsReadOnly();
            public int playerCount => players.Count;

            public Player GetPlayer(int playerId)
            {
                return players.Find(p => p.id == playerId);
            }
        }

        public class ControllerHelper
        {
            /// <summary>True when any player pressed any button this frame.</summary>
            public bool GetAnyButtonDown()
            {
                foreach (Player player in players.Players)
                {
                    if (player.GetAnyButtonDown())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public class MappingHelper
        {
            private readonly List<InputAction> actions = new List<InputAction>();
            internal readonly List<ControllerMapLayoutManager.RuleSet> layoutRuleSets = new List<ControllerMapLayoutManager.RuleSet>();

            public IList<InputAction> Actions => actions.AsReadOnly();

            public InputAction GetAction(int actionId)
            {
                return actions.Find(a => a.id == actionId);
            }

            public InputAction GetAction(string actionName)
            {
                return actions.Find(a => a.name == actionName);
            }

            /// <summary>A new instance of the input setup's layout rule set with this tag; null when the setup has none.</summary>
            public ControllerMapLayoutManager.RuleSet GetControllerMapLayoutManagerRuleSetInstance(string tag)
            {
                ControllerMapLayoutManager.RuleSet setup = layoutRuleSets.Find(r => r.tag == tag);
                if (setup == null)
                {
                    return null;
                }
                ControllerMapLayoutManager.RuleSet instance = new ControllerMapLayoutManager.RuleSet { tag = tag };
                instance.rules.AddRange(setup.rules);
                return instance;
            }

            internal void Add(InputAction action)
            {
                actions.RemoveAll(a => a.id == action.id);
                actions.Add(action);
            }
        }

        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; private set; } = new MappingHelper();

        /// <summary>No actions, player 0 with its default maps and nothing held, no mapper listening.</summary>
        internal static void Reset()
        {
            players = new PlayerHelper();
            mapping = new MappingHelper();
            InputMapper.StopAll();
        }

        /// <summary>
        /// Makes the actions of a class of action-id constants known by name: each int constant
        /// marked [Dev.ActionIdFieldInfo] is an action whose name is the field's name.
        /// </summary>
        public static void RegisterActions(Type actionIdConstants)
        {
            foreach (FieldInfo field in actionIdConstants.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                Dev.ActionIdFieldInfoAttribute info = field.GetCustomAttribute<Dev.ActionIdFieldInfoAttribute>();
                if (info != null && field.IsLiteral && field.FieldType == typeof(int))
                {
                    mapping.Add(new InputAction((int)field.GetRawConstantValue(), field.Name, info.friendlyName, info.categoryName));
                }
            }
        }

        /// <summary>The actions of the input setup that are axes; the others are buttons.</summary>
        public static void RegisterAxisActions(params int[] actionIds)
        {
            foreach (int actionId in actionIds)
            {
                mapping.GetAction(actionId).type = InputActionType.Axis;
            }
        }

        /// <summary>A map category of the input setup: each player gets a keyboard and a joystick map in it.</summary>
        public static void RegisterMapCategory(int categoryId)
        {
            foreach (Player player in players.Players)
            {
                player.controllers.maps.AddCategory(categoryId);
            }
        }

        public static void RegisterLayoutRuleSet(ControllerMapLayoutManager.RuleSet ruleSet)
        {
            mapping.layoutRuleSets.Add(ruleSet);
        }

        /// <summary>Presses the action for player 0; GetButtonDown is true until EndFrame.</summary>
        public static void Press(int actionId)
        {
            players.GetPlayer(0).Press(actionId);
        }

        /// <summary>
        /// A key of the keyboard goes down: a running InputMapper takes it, else player 0's
        /// actions bound to it are pressed.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            PressElement(ControllerType.Keyboard, (int)key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            ReleaseElement(ControllerType.Keyboard, (int)key);
        }

        /// <summary>An element (a key, a joystick button by number) goes down, as PressKey.</summary>
        public static void PressElement(ControllerType controllerType, int elementIdentifierId)
        {
            if (!InputMapper.Offer(controllerType, elementIdentifierId))
                players.GetPlayer(0).SetElement(controllerType, elementIdentifierId, true);
        }

        public static void ReleaseElement(ControllerType controllerType, int elementIdentifierId)
        {
            players.GetPlayer(0).SetElement(controllerType, elementIdentifierId, false);
        }

        /// <summary>Releases the action for player 0; GetButtonUp is true until EndFrame.</summary>
        public static void Release(int actionId)
        {
            players.GetPlayer(0).Release(actionId);
        }

        /// <summary>Sets the axis of the action for player 0, clamped to -1..1; it stays until set again.</summary>
        public static void SetAxis(int actionId, float value)
        {
            players.GetPlayer(0).SetAxis(actionId, value);
        }

        /// <summary>Called once at the end of each frame with the frame's unscaled time.</summary>
        public static void EndFrame(float unscaledDeltaTime)
        {
            foreach (Player player in players.Players)
            {
                player.EndFrame(unscaledDeltaTime);
            }
        }
    }
}
