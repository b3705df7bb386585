using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid for a unique flag of one of categories, or for any flag when the list is empty; a
    /// flag that is not unique has no category and fails a non-empty list.
    /// </summary>
    [Serializable]
    public class CheckUniqueFlagCategory
    {
        [UniqueFlagCategory]
        public List<string> categories = new List<string>();

        public bool IsValid(UniqueFlag flag)
        {
            if (categories == null || categories.Count == 0)
                return true;
            return flag != null && categories.Contains(flag.GetCategory);
        }
    }
}
