/*
 * Behavior that only holds a flag-keyed list of ComboData in allData; it links no dependencies of
 * its own.
 */
using System;
using UnityEngine;

public class ComboHandler : MagicBehavior
{
    /// <summary>
    /// These empty serializable subclasses fix the generic couple and list types to ComboData.
    /// </summary>
    [Serializable]
    public class Couple : FlagDataCouple<ComboData>
    {

    }

    // --------------------
    // Data that can change
    // --------------------

    [Serializable]
    public class CustomFlagToData : FlagToDataList<ComboData, Couple>
    {

    }

    public CustomFlagToData allData = new CustomFlagToData();


    // ------------
    // Data methods
    // ------------

    protected override void LinkAllDependencies()
    {
            
    }
}
