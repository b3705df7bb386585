// Stand-in for Rewired: a player's bindings for one kind of controller in one category; presses of its elements drive the bound actions.
using System.Collections.Generic;

namespace Rewired
{
    public class ControllerMap
    {
        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
        private int nextId;

        public ControllerType controllerType { get; }
        public int categoryId { get; }
        /// <summary>The input setup's layout the map comes from; its one layout is "Default", 0.</summary>
        public int layoutId => 0;
        public bool enabled { get; set; } = true;

        public IList<ActionElementMap> AllMaps => elementMaps.AsReadOnly();

        public ControllerMap(ControllerType controllerType, int categoryId)
        {
            this.controllerType = controllerType;
            this.categoryId = categoryId;
        }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return elementMaps.FindAll(m => m.actionId == actionId);
        }

        public IEnumerable<ActionElementMap> ElementMapsWithElement(int elementIdentifierId)
        {
            return elementMaps.FindAll(m => m.elementIdentifierId == elementIdentifierId);
        }

        /// <summary>Replaces the binding the assignment names, in its place, or adds a new one.</summary>
        public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
        {
            int index = elementMaps.FindIndex(m => m.id == assignment.elementMapId);
            var map = new ActionElementMap(this, index >= 0 ? assignment.elementMapId : nextId++, assignment.actionId, assignment.axisContribution, assignment.elementIdentifierId);
            if (index >= 0)
                elementMaps[index] = map;
            else
                elementMaps.Add(map);
            return true;
        }

        public bool DeleteElementMap(int elementMapId)
        {
            return elementMaps.RemoveAll(m => m.id == elementMapId) > 0;
        }

        public void ClearElementMaps()
        {
            elementMaps.Clear();
        }
    }
}
