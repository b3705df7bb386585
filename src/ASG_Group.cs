using System;
using System.Collections.Generic;
using UnityEngine;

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
}
