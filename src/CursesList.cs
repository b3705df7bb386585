/*
 * Holds the game's curse catalogue as a ScriptableObject with one common group, a list of branch
 * groups and one danger group, each a CursesSubGroup of CurseDescriptor entries. For a run,
 * ReinitCursesQuantity copies each descriptor's authored quantity into CurrentQuantity.
 * GetPossibleBonusCurse then picks candidates by branch, tree level, remaining quantity and
 * selectability, GetWeight scales a candidate's weight against the current level, and ApplyEffect
 * hands the chosen curse's modifiers, statuses, global statuses and actions to the first player
 * and the global managers. Lookups by descriptor ID search common, then the branches in order,
 * then danger. Icons loaded by LoadCurseIcon are kept in the static toUnload list until
 * UnloadCurseIconRefs releases them.
 */
using Magic.Cheats;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using MagicGameplay;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
[CreateAssetMenu(menuName = "Magic/Gameplay/Curses/CursesList")]
public class CursesList : SerializedScriptableObject, IOverridesSerializationFormat
{
	[Serializable]
	public class CursesSubGroup
	{
		[SerializeField]
		private List<MagicAsset> dependencies = new List<MagicAsset>();
		[Space]
		public string groupName;

		public List<CurseDescriptor> bonusCurses = new List<CurseDescriptor>();

		public Color color = Color.white;

		public GameAction[] actions = new GameAction[0];

		/// <summary>
		/// Returns a new copy on each call, so callers cannot change the serialized list through
		/// it; when the field is null the result is an empty list, never null.
		/// </summary>
		public List<MagicAsset> Dependencies
		{
			get
			{
				if (dependencies != null)
				{
					return new List<MagicAsset>(dependencies);
				}
				return new List<MagicAsset>();
			}
		}

		/// <summary>
		/// Tints the IMGUI background with the group colour; EndSetColor puts it back to white, so
		/// the two calls are meant to be paired.
		/// </summary>
		private void BeginSetColor()
		{
			GUI.backgroundColor = color;
		}

		private void EndSetColor()
		{
			GUI.backgroundColor = Color.white;
		}

		/// <summary>
		/// Resets every curse in the group to its authored quantity; bonusCurses must not be null
		/// here, unlike in GetDescriptor.
		/// </summary>
		public void ReinitCursesQuantity()
		{
			for (int i = 0; i < bonusCurses.Count; i++)
			{
				bonusCurses[i].ReinitCurrentQuantity();
			}
		}

		/// <summary>
		/// Linear search by GUID string; the first match wins, and a null list or no match gives
		/// null.
		/// </summary>
		public CurseDescriptor GetDescriptor(string curseDescriptorID)
		{
			if (bonusCurses != null)
			{
				for (int i = 0; i < bonusCurses.Count; i++)
				{
					if (bonusCurses[i].CurseDescriptorIndex == curseDescriptorID)
					{
						return bonusCurses[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Calls ReinitGUID without force, so only descriptors whose ID is still empty get a new
		/// GUID; IDs already set are kept.
		/// </summary>
		internal void CheckCurseDescriptorID()
		{
			if (bonusCurses != null)
			{
				for (int i = 0; i < bonusCurses.Count; i++)
				{
					bonusCurses[i].ReinitGUID();
				}
			}
		}

		internal void AutoCheckMagicAssetDependencies()
		{
		}

		private void Sort()
		{
			bonusCurses.Sort(CurseComparer);
		}

		/// <summary>
		/// Sorts by ascending level: levels 2 and 5 give Sign(-3) = -1, so level 2 comes first.
		/// </summary>
		private int CurseComparer(CurseDescriptor a, CurseDescriptor b)
		{
			return (int)Mathf.Sign(a.level - b.level);
		}
	}

	[Serializable]
	public class CurseDescriptor : ISearchFilterable, ISerializationCallbackReceiver
	{
		public enum CurseRarity
		{
			Common,
			Uncommon,
			Rare,
			Epic,
			Legendary
		}

		[Serializable]
		public class StatusAndChance
		{
			public GenericStatusData statusData;

			public StatusChance chance;
		}

		public enum DescriptionParamType
		{
			None,
			CheckInModifiers,
			Text
		}

		[SerializeField]
		public List<MagicAsset> magicAssetsDependencies = new List<MagicAsset>();

		/// <summary>
		/// Holds a GUID string; an empty value means no ID has been assigned yet.
		/// </summary>
		[SerializeField]
		private string curseDescriptorIndex = "";

		public string name = "Unnamed";

		public bool useTreeLevel = true;

		public int level = 1;

		/// <summary>
		/// Extra tree levels at which the curse may also be offered; AddCursesFromGivenLevel checks
		/// them when the main level does not match.
		/// </summary>
		public int[] additionnalLevels;

		public CurseRarity rarity;

		/// <summary>
		/// Evaluated against the first player's controller in GetWeight, so its value can differ
		/// from player to player.
		/// </summary>
		public HandleFloat weightHandle = new HandleFloat(1f, "Weight", typeof(CurseDescriptor));

		/// <summary>
		/// Authored count that ReinitCurrentQuantity copies into CurrentQuantity; a curse is
		/// offered only while CurrentQuantity is above zero.
		/// </summary>
		public int quantity = 1;

		public bool isFinalCurse;

		public HandleBool isSelectable = new HandleBool(true, "IsSelectable", typeof(CurseDescriptor));

		public Vector2 worldDepth = new Vector2(0f, 0f);

		public bool onlyAtSpecificWorldDepth;

		public GlobalDataModifier[] modifiers;

		public List<StatusAndChance> statusAndChances = new List<StatusAndChance>();

		public GlobalStatusManager.GlobalStatusAndFilter[] globalStatus;

		public GameAction[] actions;

		[I2Term]
		public string inGameName = "";

		[I2Term]
		public string inGameDescription = "";

		public List<KeywordCurseInfoPanelUI.CurseInfoType> keywordInfoType = new List<KeywordCurseInfoPanelUI.CurseInfoType>();

		public DescriptionParamType descriptionParamType;

		public string[] descriptionParamText;

		public AssetReferenceSprite iconRef;

		public const string CURSE_DESCRIPTION_PUCE = "● ";

		public string CurseDescriptorIndex => curseDescriptorIndex;

		public int CurrentQuantity { get; set; }

		/// <summary>
		/// Because the ID field starts empty, ReinitGUID always gives a newly built descriptor a
		/// fresh GUID.
		/// </summary>
		public CurseDescriptor()
		{
			ReinitGUID();
		}

		/// <summary>
		/// Without force, only an empty ID is replaced; with force, even a set ID is regenerated,
		/// which FixCurseDescriptorID uses to split duplicates.
		/// </summary>
		public void ReinitGUID(bool force = false)
		{
			if (curseDescriptorIndex == "" || force)
			{
				curseDescriptorIndex = Guid.NewGuid().ToString();
			}
		}

		public void ForceReinitGUID()
		{
			ReinitGUID(force: true);
		}

		public void ReinitCurrentQuantity()
		{
			CurrentQuantity = quantity;
		}

		/// <summary>
		/// Tints the IMGUI background by rarity, with custom colours for Epic and Legendary;
		/// EndSetColor restores white.
		/// </summary>
		private void BeginSetColor()
		{
			switch (rarity)
			{
			case CurseRarity.Common:
				GUI.backgroundColor = Color.gray;
				break;
			case CurseRarity.Uncommon:
				GUI.backgroundColor = Color.green;
				break;
			case CurseRarity.Rare:
				GUI.backgroundColor = Color.cyan;
				break;
			case CurseRarity.Epic:
				GUI.backgroundColor = new Color(82f / 255f, 19f / 255f, 240f / 255f);
				break;
			case CurseRarity.Legendary:
				GUI.backgroundColor = new Color(235f / 255f, 142f / 255f, 21f / 255f);
				break;
			}
		}

		private void EndSetColor()
		{
			GUI.backgroundColor = Color.white;
		}

		private void AddVoidStatusAndChance()
		{
			statusAndChances.Add(new StatusAndChance());
		}

		/// <summary>
		/// Weights are scaled by percentage chances. Example: weight 10 for a level-3 curse at
		/// currentlevel 4 with lowerLevelChance 50 gives 10 × 0.5 = 5. An equal level, or
		/// useTreeLevel false, returns the raw weight. A first player must exist.
		/// </summary>
		public float GetWeight(int currentlevel, CursesTreeGenerationData generationData)
		{
			if (useTreeLevel)
			{
				if (level < currentlevel)
				{
					return weightHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller) * (generationData.lowerLevelChance / 100f);
				}
				if (level > currentlevel)
				{
					return weightHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller) * (generationData.higherLevelChance / 100f);
				}
			}
			return weightHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller);
		}

		/// <summary>
		/// Effects are applied in a fixed order: modifiers, then statuses, global statuses,
		/// actions, and finally the unlock record. modifiers and globalStatus are iterated without
		/// null checks, so both must be set; actions may be null.
		/// </summary>
		public void ApplyEffect()
		{
			foreach (GlobalDataModifier dataModifier in modifiers)
			{
				// Each modifier is recorded in DeathApPlayerData even when no
				// GlobalDataModifierManager exists, so the record and the live effect can differ.
				if (SingletonMagic<GlobalDataModifierManager>.singleton)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(dataModifier);
				}
				DeathApPlayerData.Instance.AddModifierFromCurse(dataModifier);
			}
			StatusBehavior behavior = null;
			UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();
			// Statuses are registered only when a first player with a StatusBehavior exists;
			// otherwise they are skipped and not recorded in DeathApPlayerData either.
			if (firstPlayer != null && statusAndChances != null && firstPlayer.controller.TryGetSpecificBehavior<StatusBehavior>(out behavior))
			{
				for (int j = 0; j < statusAndChances.Count; j++)
				{
					behavior.RegisterEffect(statusAndChances[j].statusData, 0f, statusAndChances[j].chance, null, 0, isSynchronizationPriority: false, null);
					DeathApPlayerData.Instance.AddStatusFromCurse(statusAndChances[j].statusData);
				}
			}
			for (int k = 0; k < globalStatus.Length; k++)
			{
				SingletonMagic<GlobalStatusManager>.singleton.AddNewGlobalStatus(globalStatus[k], globalStatus[k].chance);
			}
			if (actions != null)
			{
				// Actions run against the first player's fight component; any
				// AddGlobalDataModifierAction then also has its modifier recorded as coming from
				// this curse.
				actions?.Execute(PlayerSpawner.GetFirstPlayer().fight);
				foreach (GameAction gameAction in actions)
				{
					if (gameAction is AddGlobalDataModifierAction addGlobalDataModifierAction)
					{
						DeathApPlayerData.Instance.AddModifierFromCurse(addGlobalDataModifierAction.modifier);
					}
				}
			}
			// Marks the curse as unlocked by its GUID; AreAllCursesUnlocked reads this back later.
			if (SingletonNoEdit<UnlockedItemManager>.singleton)
			{
				SingletonNoEdit<UnlockedItemManager>.singleton.AddUnlockedCurse(curseDescriptorIndex);
			}
		}

		/// <summary>
		/// Any exception from LoadMany is swallowed, so a failed preload never stops the caller.
		/// </summary>
		public void PreloadCurseEffect()
		{
			try
			{
				SingletonNoEdit<ResourceLoader>.singleton.LoadMany(magicAssetsDependencies);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Every space-separated word must appear in name, ignoring case: "fire dmg" matches "Dmg
		/// Of Fire". Double spaces produce empty words, and IndexOf("") returns 0, so those always
		/// match.
		/// </summary>
		public bool IsMatch(string searchString)
		{
			string[] words = searchString.Split(' ');
			for (int i = 0; i < words.Length; i++)
			{
				if (name.IndexOf(words[i], StringComparison.OrdinalIgnoreCase) < 0)
				{
					return false;
				}
			}
			return true;
		}

		public string GetTextName()
		{
			return I2.Loc.LocalizationManager.GetTermTranslation(inGameName);
		}

		/// <summary>
		/// Adds a bullet to each line: "Gain {0}\nLose {1}" becomes "● Gain {0}\n● Lose {1}". In
		/// summaries &lt;br&gt; becomes a space before each &lt;nl&gt; is turned into "&lt;br&gt;●
		/// ", so breaks written as &lt;nl&gt; survive in summaries.
		/// </summary>
		public string GetTextDescription(bool forSummary = false)
		{
			string text = "● " + I2.Loc.LocalizationManager.GetTermTranslation(inGameDescription);
			text = text.Replace("\n", "\n● ");
			if (forSummary)
			{
				text = text.Replace("<br>", " ");
			}
			text = text.Replace("<nl>", "<br>● ");
			switch (descriptionParamType)
			{
			case DescriptionParamType.None:
				return text;
			// Float entries add floatVariable.value. Int entries add intValue for Set and Add and
			// floatValue for Mult and Div. Other variable types or operations add nothing, so
			// later values move down to the lower {n} indices.
			case DescriptionParamType.CheckInModifiers:
			{
				List<string> list = new List<string>();
				for (int i = 0; i < modifiers.Length; i++)
				{
					for (int j = 0; j < modifiers[i].modifiers.Count; j++)
					{
						switch (modifiers[i].modifiers[j].variableType)
						{
						case GlobalDataModifier.VariableModifier.VariableType.Float:
							list.Add(modifiers[i].modifiers[j].floatVariable.value.ToString());
							break;
						case GlobalDataModifier.VariableModifier.VariableType.Int:
							switch (modifiers[i].modifiers[j].intVariable.operation)
							{
							case GlobalDataModifier.NumericOperation.Set:
							case GlobalDataModifier.NumericOperation.Add:
								list.Add(modifiers[i].modifiers[j].intVariable.intValue.ToString());
								break;
							case GlobalDataModifier.NumericOperation.Mult:
							case GlobalDataModifier.NumericOperation.Div:
								list.Add(modifiers[i].modifiers[j].intVariable.floatValue.ToString());
								break;
							}
							break;
						}
					}
				}
				// Each modifier entry contributes one value, in order, to the {0}, {1}…
				// placeholders of the description, gathered across all modifiers. An empty
				// modifiers array leaves the bulleted text as it is.
				try
				{
					text = string.Format(text, list.ToArray());
				}
				catch (FormatException)
				{
					MagicDebug.DebugLogError("CursesList : " + name + " : The curses description has not enought modifier values");
				}
				return text;
			}
			case DescriptionParamType.Text:
				try
				{
					text = string.Format(text, descriptionParamText);
				}
				catch (FormatException)
				{
					MagicDebug.DebugLogError("CursesList : " + name + " : The curses description has not enought descriptionParamText");
				}
				return text;
			}
			// Reached only for an unknown param type, and returns the untranslated term, not the
			// bulleted text.
			return inGameDescription;
		}

		public void OnBeforeSerialize()
		{
		}

		/// <summary>
		/// Rebuilds the handles when the serialized data lacks them, using the same defaults as the
		/// field initializers, so GetWeight and selection never see null handles.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (weightHandle == null)
			{
				weightHandle = new HandleFloat(1f, "Weight", typeof(CurseDescriptor));
			}
			if (isSelectable == null)
			{
				isSelectable = new HandleBool(true, "IsSelectable", typeof(CurseDescriptor));
			}
		}

		public void AutoGetMagicAssetsDependencies()
		{
		}

		/// <summary>
		/// Ignores leading whitespace, so " Blight" sorts as "Blight".
		/// </summary>
		public static int CompareByNameAsc(CurseDescriptor desc1, CurseDescriptor desc2)
		{
			return desc1.name.TrimStart().CompareTo(desc2.name.TrimStart());
		}
	}

	/// <summary>
	/// Maps a slot index to its replacement descriptor; AddReroll overwrites an existing entry, so
	/// the latest reroll for a slot wins.
	/// </summary>
	public class CurseRerollInfo
	{
		public Dictionary<int, CurseDescriptor> rerollInfoList = new Dictionary<int, CurseDescriptor>();

		public void AddReroll(int index, CurseDescriptor newDesc)
		{
			if (rerollInfoList.ContainsKey(index))
			{
				rerollInfoList[index] = newDesc;
			}
			else
			{
				rerollInfoList.Add(index, newDesc);
			}
		}

		public void Clear()
		{
			rerollInfoList.Clear();
		}
	}

	/// <summary>
	/// Unity skips these fields and Odin serializes them, in the binary format returned by
	/// GetFormatToSerializeAs.
	/// </summary>
	[NonSerialized]
	[OdinSerialize]
	public CursesSubGroup commonCurses;

	[NonSerialized]
	[OdinSerialize]
	public List<CursesSubGroup> branchesCurses = new List<CursesSubGroup>();

	[NonSerialized]
	[OdinSerialize]
	public CursesSubGroup dangerCurses;

	public CurseDescriptor nullifyCurse;

	/// <summary>
	/// Static, so it is shared by every CursesList; LoadCurseIcon adds to it and
	/// UnloadCurseIconRefs empties it.
	/// </summary>
	[NonSerialized]
	public static List<AssetReferenceSprite> toUnload = new List<AssetReferenceSprite>();

	/// <summary>
	/// Only branch curses are listed. Keys look like "Frail | Lv. 2 | (guid)", and Dictionary.Add
	/// throws if two curses produce the same key, as duplicate GUIDs with the same name and level
	/// would.
	/// </summary>
	public void FillAllCurseNameAndId(ref Dictionary<string, string> allCursesNamesAndId)
	{
		allCursesNamesAndId.Clear();
		foreach (CursesSubGroup subGroup in branchesCurses)
		{
			foreach (CurseDescriptor bonusCurse in subGroup.bonusCurses)
			{
				allCursesNamesAndId.Add($"{bonusCurse.name} | Lv. {bonusCurse.level} | ({bonusCurse.CurseDescriptorIndex})", bonusCurse.CurseDescriptorIndex);
			}
		}
	}

	/// <summary>
	/// commonCurses and dangerCurses must be non-null here; toUnload is replaced with a new empty
	/// list.
	/// </summary>
	public void ReinitCursesQuantity()
	{
		commonCurses.ReinitCursesQuantity();
		for (int i = 0; i < branchesCurses.Count; i++)
		{
			branchesCurses[i].ReinitCursesQuantity();
		}
		dangerCurses.ReinitCursesQuantity();
		toUnload = new List<AssetReferenceSprite>();
	}

	/// <summary>
	/// Ordered common, then branches, then danger, with no null checks, unlike GetAllDescriptor.
	/// </summary>
	public List<CurseDescriptor> GetAllCurses()
	{
		List<CurseDescriptor> list = new List<CurseDescriptor>();
		list.AddRange(commonCurses.bonusCurses);
		for (int i = 0; i < branchesCurses.Count; i++)
		{
			list.AddRange(branchesCurses[i].bonusCurses);
		}
		list.AddRange(dangerCurses.bonusCurses);
		return list;
	}

	/// <summary>
	/// Stops at the first locked curse; an empty catalogue counts as all unlocked.
	/// UnlockedItemManager must exist.
	/// </summary>
	public bool AreAllCursesUnlocked()
	{
		List<CurseDescriptor> allCurses = GetAllCurses();
		bool result = true;
		for (int i = 0; i < allCurses.Count; i++)
		{
			if (!SingletonNoEdit<UnlockedItemManager>.singleton.IsCurseUnlocked(allCurses[i].CurseDescriptorIndex))
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Coroutine: returns early for a missing Image or reference. A handle that is done but has a
	/// null result is released, and the handle is re-checked one frame later. Otherwise it reuses
	/// an in-progress handle or starts a load, then polls each frame. The sprite is assigned only
	/// when a result exists.
	/// </summary>
	public static IEnumerator LoadCurseIcon(Image img, AssetReferenceSprite spriteRef)
	{
		bool loadedInMemory = false;
		try
		{
			if (!img || spriteRef == null)
			{
				yield break;
			}
			loadedInMemory = spriteRef.OperationHandle.IsValid() && spriteRef.OperationHandle.IsDone;
		}
		catch (Exception ex)
		{
			MagicDebug.DebugLogException(ex);
			yield break;
		}
		if (loadedInMemory && spriteRef.OperationHandle.Result == null)
		{
			spriteRef.ReleaseAsset();
			yield return null;
			loadedInMemory = spriteRef.OperationHandle.IsValid() && spriteRef.OperationHandle.IsDone;
		}
		if (!loadedInMemory)
		{
			// Reuses the reference's existing handle instead of starting a second load on the same
			// AssetReference.
			AsyncOperationHandle asyncOp = (spriteRef.IsValid() ? spriteRef.OperationHandle : spriteRef.LoadAssetAsync());
			while (asyncOp.IsValid() && !asyncOp.IsDone)
			{
				yield return null;
			}
		}
		if (spriteRef.OperationHandle.Result != null)
		{
			img.sprite = (Sprite)spriteRef.OperationHandle.Result;
			// Records the reference so UnloadCurseIconRefs can release it later.
			MagicGameObject.AddUniqueList(toUnload, spriteRef);
		}
	}

	public static void UnloadCurseIconRefs()
	{
		for (int i = 0; i < toUnload.Count; i++)
		{
			toUnload[i].ReleaseAsset();
		}
		toUnload.Clear();
	}

	/// <summary>
	/// A branch of 0 or more offers common curses plus that branch's curses; a negative branch
	/// offers danger curses only. A branch beyond the list throws.
	/// </summary>
	public List<CurseDescriptor> GetPossibleBonusCurse(int branch, int level)
	{
		List<CurseDescriptor> list = new List<CurseDescriptor>();
		if (branch >= 0)
		{
			AddCursesFromGivenLevel(commonCurses.bonusCurses, level, isDanger: false, ref list);
			AddCursesFromGivenLevel(branchesCurses[branch].bonusCurses, level, isDanger: false, ref list);
		}
		else
		{
			AddCursesFromGivenLevel(dangerCurses.bonusCurses, level, isDanger: true, ref list);
		}
		return list;
	}

	/// <summary>
	/// Only final curses of the branch that are selectable are returned; level and remaining
	/// quantity are not checked.
	/// </summary>
	public List<CurseDescriptor> GetPossibleFinalBonusCurse(int branch)
	{
		List<CurseDescriptor> list = new List<CurseDescriptor>();
		for (int i = 0; i < branchesCurses[branch].bonusCurses.Count; i++)
		{
			if (branchesCurses[branch].bonusCurses[i].isFinalCurse && branchesCurses[branch].bonusCurses[i].isSelectable.GetValue())
			{
				list.Add(branchesCurses[branch].bonusCurses[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Example for level 4: common and branch curses match levels 3 to 5, on the main level or any
	/// additional level, while danger curses need exactly 4. A tree-level curse also needs quantity
	/// left and must not be final. Curses with useTreeLevel off skip the level and final checks.
	/// </summary>
	private void AddCursesFromGivenLevel(List<CurseDescriptor> toCheck, int level, bool isDanger, ref List<CurseDescriptor> result)
	{
		for (int i = 0; i < toCheck.Count; i++)
		{
			bool levelMatches = false;
			if (toCheck[i].useTreeLevel)
			{
				if (isDanger)
				{
					levelMatches = toCheck[i].level == level;
					if (!levelMatches && toCheck[i].additionnalLevels != null)
					{
						for (int j = 0; j < toCheck[i].additionnalLevels.Length; j++)
						{
							if (toCheck[i].additionnalLevels[j] == level)
							{
								levelMatches = true;
								break;
							}
						}
					}
				}
				else
				{
					levelMatches = toCheck[i].level >= level - 1 && toCheck[i].level <= level + 1;
					if (!levelMatches && toCheck[i].additionnalLevels != null)
					{
						for (int j = 0; j < toCheck[i].additionnalLevels.Length; j++)
						{
							if (toCheck[i].additionnalLevels[j] >= level - 1 && toCheck[i].additionnalLevels[j] <= level + 1)
							{
								levelMatches = true;
								break;
							}
						}
					}
				}
				if (levelMatches && toCheck[i].CurrentQuantity > 0 && !toCheck[i].isFinalCurse && toCheck[i].isSelectable.GetValue())
				{
					result.Add(toCheck[i]);
				}
			}
			else if (toCheck[i].CurrentQuantity > 0 && toCheck[i].isSelectable.GetValue())
			{
				result.Add(toCheck[i]);
			}
		}
	}

	public CurseDescriptor GetDescriptor(string curseDescriptorID)
	{
		CurseDescriptor curseDescriptor = null;
		if (commonCurses != null)
		{
			curseDescriptor = commonCurses.GetDescriptor(curseDescriptorID);
			if (curseDescriptor != null)
			{
				return curseDescriptor;
			}
		}
		if (branchesCurses != null)
		{
			for (int i = 0; i < branchesCurses.Count; i++)
			{
				curseDescriptor = branchesCurses[i].GetDescriptor(curseDescriptorID);
				if (curseDescriptor != null)
				{
					return curseDescriptor;
				}
			}
		}
		if (dangerCurses != null)
		{
			curseDescriptor = dangerCurses.GetDescriptor(curseDescriptorID);
			if (curseDescriptor != null)
			{
				return curseDescriptor;
			}
		}
		return null;
	}

	/// <summary>
	/// Branch codes follow GetPossibleBonusCurse: -1 for danger, the list index for a branch, and
	/// -2 for common or not found, so check curse for null to tell those two apart.
	/// </summary>
	public (CurseDescriptor curse, int branch) GetDescriptorAndBranch(string curseDescriptorID)
	{
		CurseDescriptor curseDescriptor = null;
		if (commonCurses != null)
		{
			curseDescriptor = commonCurses.GetDescriptor(curseDescriptorID);
			if (curseDescriptor != null)
			{
				return (curse: curseDescriptor, branch: -2);
			}
		}
		if (branchesCurses != null)
		{
			for (int i = 0; i < branchesCurses.Count; i++)
			{
				curseDescriptor = branchesCurses[i].GetDescriptor(curseDescriptorID);
				if (curseDescriptor != null)
				{
					return (curse: curseDescriptor, branch: i);
				}
			}
		}
		if (dangerCurses != null)
		{
			curseDescriptor = dangerCurses.GetDescriptor(curseDescriptorID);
			if (curseDescriptor != null)
			{
				return (curse: curseDescriptor, branch: -1);
			}
		}
		return (curse: null, branch: -2);
	}

	/// <summary>
	/// Preloads only the branch groups' dependencies; Dependencies never returns null.
	/// </summary>
	public void PreloadCommonContent()
	{
		foreach (CursesSubGroup subGroup in branchesCurses)
		{
			if (subGroup.Dependencies != null)
			{
				SingletonNoEdit<ResourceLoader>.singleton.LoadMany(subGroup.Dependencies);
			}
		}
	}

	public void CheckCurseDescriptorID()
	{
		if (commonCurses != null)
		{
			commonCurses.CheckCurseDescriptorID();
		}
		if (branchesCurses != null)
		{
			for (int i = 0; i < branchesCurses.Count; i++)
			{
				branchesCurses[i].CheckCurseDescriptorID();
			}
		}
		if (dangerCurses != null)
		{
			dangerCurses.CheckCurseDescriptorID();
		}
	}

	/// <summary>
	/// Compares every pair of descriptors; each later duplicate gets a new GUID while the first
	/// keeps its ID. With three sharing ID A, i=0 regenerates j=1 and j=2. With fixIt false,
	/// nothing changes.
	/// </summary>
	public void FixCurseDescriptorID(bool fixIt)
	{
		List<CurseDescriptor> allDescriptor = GetAllDescriptor();
		for (int i = 0; i < allDescriptor.Count; i++)
		{
			for (int j = i + 1; j < allDescriptor.Count; j++)
			{
				if (allDescriptor[i].CurseDescriptorIndex == allDescriptor[j].CurseDescriptorIndex && fixIt)
				{
					allDescriptor[j].ForceReinitGUID();
				}
			}
		}
	}

	public void AutoCheckMagicAssetDependencies()
	{
		if (commonCurses != null)
		{
			commonCurses.AutoCheckMagicAssetDependencies();
		}
		if (branchesCurses != null)
		{
			for (int i = 0; i < branchesCurses.Count; i++)
			{
				branchesCurses[i].AutoCheckMagicAssetDependencies();
			}
		}
		if (dangerCurses != null)
		{
			dangerCurses.AutoCheckMagicAssetDependencies();
		}
	}

	/// <summary>
	/// Makes sure every descriptor in every present group has a non-null keywordInfoType list;
	/// existing lists are left as they are.
	/// </summary>
	public void InitKeywordList()
	{
		if (commonCurses != null)
		{
			for (int i = 0; i < commonCurses.bonusCurses.Count; i++)
			{
				if (commonCurses.bonusCurses[i].keywordInfoType == null)
				{
					commonCurses.bonusCurses[i].keywordInfoType = new List<KeywordCurseInfoPanelUI.CurseInfoType>();
				}
			}
		}
		if (branchesCurses != null)
		{
			for (int j = 0; j < branchesCurses.Count; j++)
			{
				for (int k = 0; k < branchesCurses[j].bonusCurses.Count; k++)
				{
					if (branchesCurses[j].bonusCurses[k].keywordInfoType == null)
					{
						branchesCurses[j].bonusCurses[k].keywordInfoType = new List<KeywordCurseInfoPanelUI.CurseInfoType>();
					}
				}
			}
		}
		if (dangerCurses == null)
		{
			return;
		}
		for (int l = 0; l < dangerCurses.bonusCurses.Count; l++)
		{
			if (dangerCurses.bonusCurses[l].keywordInfoType == null)
			{
				dangerCurses.bonusCurses[l].keywordInfoType = new List<KeywordCurseInfoPanelUI.CurseInfoType>();
			}
		}
	}

	private List<CurseDescriptor> GetAllDescriptor()
	{
		List<CurseDescriptor> list = new List<CurseDescriptor>();
		if (commonCurses != null)
		{
			list.AddRange(commonCurses.bonusCurses);
		}
		if (branchesCurses != null)
		{
			for (int i = 0; i < branchesCurses.Count; i++)
			{
				list.AddRange(branchesCurses[i].bonusCurses);
			}
		}
		if (dangerCurses != null)
		{
			list.AddRange(dangerCurses.bonusCurses);
		}
		return list;
	}

	/// <summary>
	/// Largest curse count among the branch groups and the danger group, leaving out common;
	/// returns 0 when neither exists.
	/// </summary>
	public int GetMaximumCurseOfSameType()
	{
		int maximum = 0;
		if (branchesCurses != null)
		{
			for (int i = 0; i < branchesCurses.Count; i++)
			{
				maximum = Mathf.Max(maximum, branchesCurses[i].bonusCurses.Count);
			}
		}
		if (dangerCurses != null)
		{
			maximum = Mathf.Max(maximum, dangerCurses.bonusCurses.Count);
		}
		return maximum;
	}

	/// <summary>
	/// Always returns Binary, whatever isPlayer is.
	/// </summary>
	public DataFormat GetFormatToSerializeAs(bool isPlayer)
	{
		return DataFormat.Binary;
	}
}
