using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid for a flag among flags (by guid), or for any flag when the list is empty.
    /// specificCheckBehavior tells callers that check several flags whether each must pass.
    /// </summary>
    [Serializable]
    public class CheckFlag
    {
        public List<global::Flag> flags = new List<global::Flag>();
        public CheckControllerParams.ECheckBehavior specificCheckBehavior = CheckControllerParams.ECheckBehavior.OR;

        public bool IsValid(global::Flag flag)
        {
            if (flags == null || flags.Count == 0)
                return true;
            if (flag == null)
                return false;
            foreach (global::Flag wanted in flags)
            {
                if (wanted != null && wanted.GetGuid() == flag.GetGuid())
                    return true;
            }
            return false;
        }
    }
}
