using Sirenix.OdinInspector;

/// <summary>
/// GameData whose fields Odin serializes, for dictionaries and polymorphic lists.
/// </summary>
public class SerializedGameData : SerializedScriptableObject
{
}
