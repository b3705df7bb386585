using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapons a fight component can use: an attack set group per weapon flag.
/// </summary>
public class ASG_Group : GameData
{
    [Serializable]
    public class Couple : FlagDataCouple<AttackSetGroup>
    {
    }

    [Serializable]
    public class ASG_GroupFlagToData : FlagToDataList<AttackSetGroup, Couple>
    {
    }

    public ASG_GroupFlagToData allData = new ASG_GroupFlagToData();

    public AttackSetGroup GetDataDependingOnUniqueFlag(Flag flag)
    {
        return allData.GetDataDependingOnUniqueFlag(flag);
    }
}
