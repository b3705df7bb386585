/*
 * Singleton scriptable object that holds a list of spot data assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectSpotDataList : SingletonSerializedScriptableObject<ObjectSpotDataList>
{
    public List<ObjectSpotData> all = new List<ObjectSpotData>();
}
