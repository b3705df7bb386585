// Stand-in for Rewired: one binding of a controller map, an action (or one side of its axis) to a controller element.
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        /// <summary>The id of this binding within its map.</summary>
        public int id { get; }
        public int actionId { get; }
        public Pole axisContribution { get; }
        /// <summary>The element; on a keyboard, the key's KeyCode as a number.</summary>
        public int elementIdentifierId { get; }
        public ControllerMap controllerMap { get; }

        public KeyCode keyCode => controllerMap.controllerType == ControllerType.Keyboard ? (KeyCode)elementIdentifierId : KeyCode.None;

        public string elementIdentifierName => controllerMap.controllerType == ControllerType.Keyboard ? keyCode.ToString() : "Button " + elementIdentifierId;

        internal ActionElementMap(ControllerMap controllerMap, int id, int actionId, Pole axisContribution, int elementIdentifierId)
        {
            this.controllerMap = controllerMap;
            this.id = id;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.elementIdentifierId = elementIdentifierId;
        }
    }
}
