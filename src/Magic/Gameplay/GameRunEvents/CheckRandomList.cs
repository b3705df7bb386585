using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid for an element held by one of randomLists whose elements are then all valid, or for
    /// any element when randomLists is empty; subclasses say which element is valid.
    /// </summary>
    [Serializable]
    public abstract class CheckRandomList<T> where T : ScriptableObject
    {
        public List<RandomList> randomLists = new List<RandomList>();

        public bool IsValid(T element)
        {
            if (randomLists == null || randomLists.Count == 0)
                return true;
            foreach (RandomList list in randomLists)
            {
                if (list == null)
                    continue;
                List<ScriptableObject> allElements = new List<ScriptableObject>();
                list.FillAllAssetsAsGameData(ref allElements);
                if (allElements.Contains(element) && AllElementsAreValid(allElements))
                    return true;
            }
            return false;
        }

        public abstract bool IsElementValid(T randomListElement);

        /// <summary>
        /// Elements of another type are skipped; an empty list is valid.
        /// </summary>
        public virtual bool AllElementsAreValid(List<ScriptableObject> allElements)
        {
            foreach (ScriptableObject element in allElements)
            {
                if (element is T typed && !IsElementValid(typed))
                    return false;
            }
            return true;
        }
    }
}
