/*
 * Serializable binding entry whose ActionID returns the Rewired action id picked in the inspector
 * from RewiredActions.
 */
using Magic.UI;
using Rewired;
using UnityEngine;

[System.Serializable]
public class DA_KeyBindingElementInfo : KeyBindingsInfosData.KeyBindingElementInfo
{
    [ActionIdProperty(typeof(RewiredActions))]
    public int actionID;

    public override int ActionID
    {
        get
        {
            return actionID;
        }
    }
}
