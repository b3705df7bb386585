/*
 * Holds a serialized list of curse IDs plus a non-serialized list of readable labels kept at
 * matching indices. IDs resolve through the current curses list of the curses settings asset; Add
 * takes only IDs that resolve, while Init rebuilds every label from IDs already present.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

[Serializable]
public class CurseIDList
{
	public static event Action<CurseIDList> OnCurseIDListAddCallback;

	/// <summary>
	/// Not serialized, so it is empty after loading until Init runs.
	/// </summary>
	[NonSerialized]
	private List<string> displayNames = new List<string>();

	[HideInInspector]
	public List<string> cursesIds = new List<string>();

	private void OnCurseAdd()
	{
		CurseIDList.OnCurseIDListAddCallback?.Invoke(this);
	}

	private void OnCurseRemove(int index)
	{
		displayNames.RemoveAt(index);
		cursesIds.RemoveAt(index);
	}

	public void Add(string curseId)
	{
		// Duplicates are ignored; an ID that does not resolve is logged and never stored.
		if (!cursesIds.Contains(curseId))
		{
			CursesList.CurseDescriptor curseDescriptor = GetCurseDescriptor(curseId);
			if (curseDescriptor == null)
			{
				return;
			}
			cursesIds.Add(curseId);
			displayNames.Add(GetDisplayName(curseDescriptor));
		}
	}

	public void Init()
	{
		displayNames.Clear();
		foreach (string cursesId in cursesIds)
		{
			CursesList.CurseDescriptor curseDescriptor = GetCurseDescriptor(cursesId);
			string item = GetDisplayName(curseDescriptor);
			displayNames.Add(item);
		}
	}

	private string GetDisplayName(CursesList.CurseDescriptor descriptor)
	{
		string text = "NOT FOUND";
		string levelText = "";
		if (descriptor != null)
		{
			text = descriptor.name;
			levelText = descriptor.level.ToString();
		}
		// E.g. a descriptor named Fire at level 2 gives "Fire (Lv. 2)"; a null descriptor gives
		// "NOT FOUND (Lv. )".
		return text + " (Lv. " + levelText + ")";
	}

	private CursesList.CurseDescriptor GetCurseDescriptor(string curseId)
	{
		CursesList.CurseDescriptor descriptor = SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetDescriptor(curseId);
		if (descriptor == null)
		{
			MagicDebug.DebugLogError("Can't found curse for ID " + curseId + ".", null);
			return null;
		}
		return descriptor;
	}
}
