using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An arena: its waves in order.
/// </summary>
public class ArenaSeed : ScriptableObject
{
    public List<WavesData> wavesData = new List<WavesData>();
}
