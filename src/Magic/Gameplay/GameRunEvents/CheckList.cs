using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid when the value is one of values, or with exclude when it is none of them. An empty
    /// list accepts every value.
    /// </summary>
    [Serializable]
    public class CheckList<T>
    {
        public List<T> values = new List<T>();
        public bool exclude;

        public virtual bool IsValid(T value)
        {
            if (values == null || values.Count == 0)
                return true;
            return values.Contains(value) != exclude;
        }
    }
}
