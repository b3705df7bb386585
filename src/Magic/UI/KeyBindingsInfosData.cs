using System;
using System.Collections.Generic;
using Magic.Helpers;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>The actions that the key-binding screen lists, in order, each with its name and the side of its axis.</summary>
    [CreateAssetMenu(fileName = "KeyBindingsInfosData", menuName = "Data/Inputs/KeyBindingsInfosData")]
    public class KeyBindingsInfosData : SerializedScriptableObject
    {
        [Serializable]
        public abstract class KeyBindingElementInfo
        {
            [I2Term]
            public string actionNameTerm;
            /// <summary>Which side of the action's axis the key drives, e.g. Negative for "move left".</summary>
            public Pole axisContribution = Pole.Positive;

            public abstract int ActionID { get; }
        }

        public List<KeyBindingElementInfo> elements = new List<KeyBindingElementInfo>();
    }
}
