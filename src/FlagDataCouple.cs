using System;

/// <summary>
/// The data a behaviour uses while its controller holds flag.
/// </summary>
[Serializable]
public class FlagDataCouple<T> where T : GameData
{
    public Flag flag;
    public T data;
}
