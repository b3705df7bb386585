using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid when the value passes every check; an empty list accepts every value.
    /// </summary>
    [Serializable]
    public class IntValueCheckList
    {
        public List<IntValueCheck> checks = new List<IntValueCheck>();

        public bool IsValid(int value)
        {
            foreach (IntValueCheck check in checks)
            {
                if (check != null && !check.IsFullfilled(value))
                    return false;
            }
            return true;
        }
    }
}
