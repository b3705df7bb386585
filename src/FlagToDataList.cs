using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data a behaviour reads, picked by the flags its controller holds: the first couple whose
/// flag is held wins, else the default data.
/// </summary>
[Serializable]
public class FlagToDataList<T, U> where T : GameData where U : FlagDataCouple<T>
{
    [SerializeField]
    private T defaultData;
    public U[] flagToDataCouples = new U[0];

    private T currentData;

    public T DefaultData => defaultData;

    /// <summary>
    /// The default data until flags select another.
    /// </summary>
    public T CurrentData
    {
        get { return currentData != null ? currentData : defaultData; }
        set { currentData = value; }
    }

    public void SetDefaultData(T data)
    {
        defaultData = data;
    }

    /// <summary>
    /// Returns true when the data in use changed.
    /// </summary>
    public bool RefreshCurrentDataFromFlags(List<Flag> flags)
    {
        T previous = CurrentData;
        T found = null;
        for (int i = 0; i < flagToDataCouples.Length && found == null; i++)
        {
            U couple = flagToDataCouples[i];
            if (couple != null && couple.flag != null && flags != null && flags.Contains(couple.flag))
            {
                found = couple.data;
            }
        }
        currentData = found;
        return previous != CurrentData;
    }

    /// <summary>
    /// The data coupled with flag, or the default data when flag has no couple.
    /// </summary>
    public T GetDataDependingOnUniqueFlag(Flag flag)
    {
        if (flag != null)
        {
            for (int i = 0; i < flagToDataCouples.Length; i++)
            {
                U couple = flagToDataCouples[i];
                if (couple != null && couple.flag != null && couple.flag.GetGuid() == flag.GetGuid())
                {
                    return couple.data;
                }
            }
        }
        return defaultData;
    }
}
