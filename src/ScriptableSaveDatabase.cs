using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns data assets into savable IDs and back. An asset's ID is its guid (IDatabaseSaved, Flag),
/// else its name. Assets are looked up in savedObjects, then among every asset in Resources.
/// </summary>
public class ScriptableSaveDatabase : SingletonSerializedScriptableObject<ScriptableSaveDatabase>
{
    public List<ScriptableObject> savedObjects = new List<ScriptableObject>();

    [NonSerialized]
    private Dictionary<Type, Dictionary<string, UnityEngine.Object>> byType;

    public string GetSavableIDFromScriptable(Type type, UnityEngine.Object scriptable)
    {
        if (scriptable == null)
            return string.Empty;

        string guid = scriptable is IDatabaseSaved saved ? saved.GetGuid() : scriptable is Flag flag ? flag.GetGuid() : null;
        return string.IsNullOrEmpty(guid) ? scriptable.name : guid;
    }

    /// <summary>
    /// Null for an empty ID or one that no asset of the type carries.
    /// </summary>
    public UnityEngine.Object GetScriptableReferenceFromSavableID(Type type, string savableID)
    {
        if (string.IsNullOrEmpty(savableID))
            return null;

        if (TryFind(type, savableID, false, out UnityEngine.Object found))
            return found;
        // Assets registered since the table was built are found by building it again once.
        TryFind(type, savableID, true, out found);
        return found;
    }

    /// <summary>
    /// clearList empties (or creates) the ID list first; otherwise the IDs are added to it.
    /// </summary>
    public void GetSavableIDsFromScriptableList<T>(Type type, List<T> scriptables, ref List<string> savableIDs, bool clearList) where T : UnityEngine.Object
    {
        if (savableIDs == null)
            savableIDs = new List<string>();
        else if (clearList)
            savableIDs.Clear();

        if (scriptables == null)
            return;
        for (int i = 0; i < scriptables.Count; i++)
        {
            if (scriptables[i] != null)
                savableIDs.Add(GetSavableIDFromScriptable(type, scriptables[i]));
        }
    }

    /// <summary>
    /// clearList empties (or creates) the asset list first; IDs that resolve to nothing are skipped.
    /// </summary>
    public void GetScriptableReferencesFromSavableIDList<T>(Type type, List<string> savableIDs, bool clearList, ref List<T> scriptables) where T : UnityEngine.Object
    {
        if (scriptables == null)
            scriptables = new List<T>();
        else if (clearList)
            scriptables.Clear();

        if (savableIDs == null)
            return;
        for (int i = 0; i < savableIDs.Count; i++)
        {
            if (GetScriptableReferenceFromSavableID(type, savableIDs[i]) is T found)
                scriptables.Add(found);
        }
    }

    private bool TryFind(Type type, string savableID, bool rebuild, out UnityEngine.Object found)
    {
        if (byType == null || rebuild)
            byType = new Dictionary<Type, Dictionary<string, UnityEngine.Object>>();

        if (!byType.TryGetValue(type, out Dictionary<string, UnityEngine.Object> table))
        {
            table = new Dictionary<string, UnityEngine.Object>();
            foreach (UnityEngine.Object asset in savedObjects)
                AddToTable(table, type, asset);
            foreach (UnityEngine.Object asset in Resources.LoadAll<UnityEngine.Object>(""))
                AddToTable(table, type, asset);
            byType[type] = table;
        }
        return table.TryGetValue(savableID, out found) && found != null;
    }

    private void AddToTable(Dictionary<string, UnityEngine.Object> table, Type type, UnityEngine.Object asset)
    {
        if (asset != null && type.IsInstanceOfType(asset))
            table.TryAdd(GetSavableIDFromScriptable(type, asset), asset);
    }
}
