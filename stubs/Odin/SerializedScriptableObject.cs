// Stand-in for Odin Inspector and Serializer: the data asset base whose [OdinSerialize] members Odin stores; here its fields live in memory like any asset's.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : ScriptableObject
    {
    }
}
