// Stand-in for Rewired: what a binding is to become, for ControllerMap.ReplaceOrCreateElementMap.
using UnityEngine;

namespace Rewired
{
    public struct ElementAssignment
    {
        public int elementIdentifierId;
        public int actionId;
        public Pole axisContribution;
        /// <summary>The binding to replace; a new one when it matches none.</summary>
        public int elementMapId;

        public ElementAssignment(KeyCode keyboardKey, int actionId, Pole axisContribution, int elementMapId)
            : this((int)keyboardKey, actionId, axisContribution, elementMapId)
        {
        }

        public ElementAssignment(int elementIdentifierId, int actionId, Pole axisContribution, int elementMapId)
        {
            this.elementIdentifierId = elementIdentifierId;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.elementMapId = elementMapId;
        }
    }
}
