/*
 * Settings for LuckManager: each entry pairs a quest template with the luck it awards each time
 * that quest is finished.
 */
using System.Collections.Generic;
using Magic.Progression;
using UnityEngine;

public class LuckManagerData : GameData
{
    [System.Serializable]
    public class LuckIncreaseEventData
    {
        public QuestContractData questData;
        public int luckIncreaseValue = 10;
    }

    public List<LuckIncreaseEventData> luckIncreaseEventDatas = new List<LuckIncreaseEventData>();

}
