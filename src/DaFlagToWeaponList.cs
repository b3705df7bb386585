/*
 * Pulls weapon flag data out of the first source group, trying the player-prefab fallback first
 * when no source is set.
 */
using Magic.Helpers;
using I2.Loc;
using System;

public class DaFlagToWeaponList : FlagToWeaponData
{
    protected override void ExtractDataFrom(ASG_Group.ASG_GroupFlagToData from)
    {

    }

    public void ExtractWeaponFlagDatas()
    {
        if(extractDataFrom == null || extractDataFrom.Count <= 0)
        {
            UnityEngine.Debug.LogError("## F2PL - No source for extracting weapon flag datas. Trying to force extraction with player prefab.");
            SetPlayerPrefabASGGroupAsSourceOfExtraction();
        }

        // Calls the base ExtractDataFrom directly, so the override in this class is bypassed. Only
        // the first source group is read.
        base.ExtractDataFrom(extractDataFrom[0].allData);
    }

    public void SetPlayerPrefabASGGroupAsSourceOfExtraction()
    {

    }
}
