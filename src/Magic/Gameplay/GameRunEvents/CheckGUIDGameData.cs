using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid for one of datas, compared by saved guid when both have one (a copy of an asset
    /// matches its original), else by reference; an empty list accepts every data.
    /// </summary>
    [Serializable]
    public class CheckGUIDGameData
    {
        public List<GameData> datas = new List<GameData>();

        public bool IsValid(GameData data)
        {
            if (datas == null || datas.Count == 0)
                return true;
            if (data == null)
                return false;
            string guid = (data as IDatabaseSaved)?.GetGuid();
            foreach (GameData wanted in datas)
            {
                if (wanted == null)
                    continue;
                string wantedGuid = (wanted as IDatabaseSaved)?.GetGuid();
                if (!string.IsNullOrEmpty(guid) && !string.IsNullOrEmpty(wantedGuid) ? guid == wantedGuid : wanted == data)
                    return true;
            }
            return false;
        }
    }
}
