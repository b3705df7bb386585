/*
 * Records the global data modifiers and status data that curses applied, and lets them survive a
 * save. The live lists hold asset references and are not serialized; OnBeforeSave turns them into
 * savable ID strings and OnAfterLoad turns those IDs back into references through the scriptable
 * save database.
 */
using System;
using System.Collections.Generic;
using Magic.GameElements;
using Magic.Interactions;
using UnityEngine;

[Serializable]
public class CursesEffectsSave : ISaveCallbackReceiver
{
	[NonSerialized]
	public List<GlobalDataModifier> modifiersFromCurses = new List<GlobalDataModifier>();

	[NonSerialized]
	public List<GenericStatusData> statusFromCurses = new List<GenericStatusData>();

	/// <summary>
	/// Serialized mirror of modifiersFromCurses, only current after OnBeforeSave has run.
	/// </summary>
	[SerializeField]
	private List<string> save_modifiersFromCurses = new List<string>();

	[SerializeField]
	private List<string> save_statusFromCurses = new List<string>();

	public void AddModifierFromCurse(GlobalDataModifier modifier)
	{
		modifiersFromCurses.Add(modifier);
	}

	public void AddStatusFromCurse(GenericStatusData status)
	{
		statusFromCurses.Add(status);
	}

	public void OnAfterLoad()
	{
		// Refills the live list passed by ref from the ID strings loaded into the save fields.
		SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList<GlobalDataModifier>(typeof(GlobalDataModifier), save_modifiersFromCurses, true, ref modifiersFromCurses);
		SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferencesFromSavableIDList<GenericStatusData>(typeof(GenericStatusData), save_statusFromCurses, true, ref statusFromCurses);
	}

	public void OnBeforeSave()
	{
		SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList<GlobalDataModifier>(typeof(GlobalDataModifier), modifiersFromCurses, ref save_modifiersFromCurses, true);
		SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDsFromScriptableList<GenericStatusData>(typeof(GenericStatusData), statusFromCurses, ref save_statusFromCurses, true);
	}
}
