using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Helpers
{
    /// <summary>
    /// A random list entry that gives a flag, such as a weapon or an item.
    /// </summary>
    [Serializable]
    public class FlagAndWeight : ObjectAndWeight
    {
        public global::Flag flag;

        public FlagAndWeight()
        {
        }

        public FlagAndWeight(ObjectAndWeight toCopy) : base(toCopy)
        {
            flag = (toCopy as FlagAndWeight)?.flag;
        }

        public override string EditorDescription => flag != null ? flag.name : "<None>";

        public override void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
        {
            if (flag != null)
                allGameData.Add(flag);
        }
    }
}
