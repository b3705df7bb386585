using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid when the value passes every check; an empty list accepts every value.
    /// </summary>
    [Serializable]
    public class FloatValueCheckList
    {
        public List<FloatValueCheck> checks = new List<FloatValueCheck>();

        public bool IsValid(float value)
        {
            foreach (FloatValueCheck check in checks)
            {
                if (check != null && !check.IsFullfilled(value))
                    return false;
            }
            return true;
        }
    }
}
