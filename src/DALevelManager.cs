/*
 * Drives a run's level flow: the lobby, each world's sub-levels, rest rooms, direct level
 * selection, and the seeds, sound banks and debug text tied to them. Each Load method records the
 * chosen level, chunk and generator in DeathApPlayerData, then funnels into LoadLevelGenerator,
 * which falls back to the backup scene, starts graph generation, swaps the sound bank and raises
 * OnLoadLevelGenerator. When the descriptor finishes loading,
 * OnLevelGenerationDescriptorReferenceLoaded maps its GUID back to a level name and applies that
 * level's start actions and modifiers. Most lookups match PlayerData's current level name against
 * data.levelList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DefaultNamespace.General;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Generator;
using Magic.Helpers;
using Magic.Packages.MagicLoading;
using Magic.SceneManagement;
using Magic.UI;
using Magic.Utils.Extensions;
using UnityEngine.AddressableAssets;

/// <summary>
/// Level manager for this game, reached through the LevelManager singleton and driven by the data
/// asset assigned to the data field.
/// </summary>
public class DALevelManager : LevelManager
{
	/// <summary>
	/// The three debug entries are allocated once and refilled on every UpdateUI call rather than
	/// recreated.
	/// </summary>
	private DebugUIDataStruc toDebugString = new DebugUIDataStruc();

	private DebugUIDataStruc chunkToDebugString = new DebugUIDataStruc();

	private DebugUIDataStruc graphName = new DebugUIDataStruc();

	public DALevelManagerData data;

	[NonSerialized]
	public string currentLevelName;

	/// <summary>
	/// Holds the seed read by the last UpdateUI call.
	/// </summary>
	private int seed;

	/// <summary>
	/// Asset GUIDs of generator descriptors already used this run; duplicates are never stored, and
	/// the list is emptied at the start of each run.
	/// </summary>
	private List<string> disabledLevelGenDesc = new List<string>();

	/// <summary>
	/// Raised at the end of every LoadLevelGenerator call, after the sound bank switch, even if
	/// that switch threw.
	/// </summary>
	public Action OnLoadLevelGenerator;

	/// <summary>
	/// The leading .+ is greedy, so num is the last digit that has at least one character before
	/// and after it; "World 3 Boss" gives 3.
	/// </summary>
	private readonly Regex worldNum_RGX = new Regex(@".+(?<num>\d+).+");

	/// <summary>
	/// Matched case-insensitively; spaces in the pattern are part of each alternative.
	/// </summary>
	private readonly Regex worldPoC_RGX = new Regex("POC | Proof", RegexOptions.IgnoreCase);

	/// <summary>
	/// The as cast yields null when the registered LevelManager singleton is not a DALevelManager.
	/// </summary>
	public static DALevelManager singleton => SingletonMagic<LevelManager>.singleton as DALevelManager;

	public static DALevelManager Instance => singleton;

	public int CurrentSubLevel => DeathApPlayerData.Instance.GetCurrentSubLevelIndex(0);

	/// <summary>
	/// Needs the current level to be in levelList, since a -1 index from GetCurrentLevelIndex
	/// cannot be used.
	/// </summary>
	public int NbSubLevel => data.levelList[GetCurrentLevelIndex()].subLevels.Length;

	public LevelChunkData CurrentChunkData { get; private set; }

	public LevelSoundData CurrentLevelSoundData { get; private set; }

	public AssetReferenceLevelGenDescriptor LobbyScene => data.lobbyDescriptor;

	public DALevelManagerData.RestRoomInfo RestRoomScene
	{
		// Each read picks a new random room and stores it in CurrentRestRoom, so reading it twice
		// can give two different rooms.
		get
		{
			CurrentRestRoom = data.restRoomScene[UnityEngine.Random.Range(0, data.restRoomScene.Length)];
			return CurrentRestRoom;
		}
	}

	public DALevelManagerData.RestRoomInfo CurrentRestRoom { get; set; }

	/// <summary>
	/// Reports a position only when at least one player exists and a level layout is loaded;
	/// otherwise pos is zero and the result is false.
	/// </summary>
	public override bool GetFirstPlayerPosition(out UnityEngine.Vector3 pos)
	{
		if (PlayerSpawner.SpawnedPlayers != null && PlayerSpawner.SpawnedPlayers.Count > 0 && currentLevelLayout)
		{
			pos = PlayerSpawner.GetFirstPlayer().transform.position;
			return true;
		}
		pos = UnityEngine.Vector3.zero;
		return false;
	}

	/// <summary>
	/// Prefers the seed the loaded layout was generated with, and falls back to the generator
	/// settings seed when no layout exists.
	/// </summary>
	public override int GetCurrentLevelSeed()
	{
		if (currentLevelLayout)
		{
			return currentLevelLayout.generationSeed;
		}
		return LevelGenerator.Instance.GetSettings.seed;
	}

	/// <summary>
	/// A seed at int.MaxValue wraps to 0 instead of overflowing on +1. Sub-level 0 keeps the
	/// current seed; later sub-levels add one, so seed 100 at sub-level 2 gives 101.
	/// </summary>
	public int GetNextLevelSeed()
	{
		int currentLevelSeed = GetCurrentLevelSeed();
		if (currentLevelSeed == int.MaxValue)
		{
			return 0;
		}
		if (CurrentSubLevel != 0)
		{
			return currentLevelSeed + 1;
		}
		return currentLevelSeed;
	}

	/// <summary>
	/// A shop counts only in the last two sub-levels: with 6 sub-levels, indices 4 and 5 pass
	/// because 6 - 2 = 4.
	/// </summary>
	public bool IsChunkBossOrLastShopBeforeBoss()
	{
		if (CurrentChunkData == null)
		{
			return false;
		}
		if (CurrentChunkData.IsBoss)
		{
			return true;
		}
		if (CurrentChunkData.IsShop)
		{
			return CurrentSubLevel >= NbSubLevel - 2;
		}
		return false;
	}

	public bool IsChunkShopOrForge()
	{
		if (CurrentChunkData == null)
		{
			return false;
		}
		if (!CurrentChunkData.IsShop)
		{
			return CurrentChunkData.IsForge;
		}
		return true;
	}

	/// <summary>
	/// Any levelindex of zero or below uses the current level's index, so an explicit 0 also
	/// resolves to the current level.
	/// </summary>
	public List<LevelChunkData> GetPossibleChunksForCurrentLevelSubLevel(int subLevel, int levelindex = -1)
	{
		if (levelindex <= 0)
		{
			return data.levelList[singleton.GetCurrentLevelIndex()].GetPossibleChunkForSubLevel(subLevel);
		}
		return data.levelList[levelindex].GetPossibleChunkForSubLevel(subLevel);
	}

	/// <summary>
	/// Global statuses are cleared and the seed is re-randomised after the base run setup.
	/// </summary>
	public override void StartNewRun(bool fromSplash = false)
	{
		base.StartNewRun(fromSplash);
		SingletonMagic<GlobalStatusManager>.singleton.ClearGlobalStatus();
		RandomizeSeed();
	}

	/// <summary>
	/// isNewRun is set even when the generator or its settings are missing; the seed itself is
	/// randomised only when both exist.
	/// </summary>
	public void RandomizeSeed()
	{
		base.isNewRun = true;
		if (LevelGenerator.Instance && LevelGenerator.Instance.GetSettings != null)
		{
			LevelGenerator.Instance.GetSettings.RandomizeSeed();
			LevelGenerator.Instance.GetSettings.seedValueIsInitialized = true;
		}
	}

	public bool IsInRestRoom()
	{
		return DeathApPlayerData.Instance.GetCurrentLevel(0) == "RestRoom";
	}

	public bool IsInLobby()
	{
		return DeathApPlayerData.Instance.GetCurrentLevel(0) == "Lobby";
	}

	/// <summary>
	/// Plays the level-enter event followed by the sub-level-enter event for the chunk and
	/// generator stored in player data.
	/// </summary>
	public void PlayEnterLevelSoundAction(MagicBehavior caller)
	{
		if (DeathApPlayerData.Instance.GetCurrentLevel(0) == null)
		{
			return;
		}
		if (data && CurrentLevelSoundData)
		{
			CurrentLevelSoundData.OnEnterLevel(caller);
			CurrentLevelSoundData.OnEnterSubLevel(caller, DeathApPlayerData.Instance.GetSubLevelChunkData(0), DeathApPlayerData.Instance.GetSubLevelChunkGenerator(0));
		}
	}

	public void PlayEnterSubLevelSoundAction(MagicBehavior caller)
	{
		if (DeathApPlayerData.Instance.GetCurrentLevel(0) == null)
		{
			return;
		}
		if (data && CurrentLevelSoundData)
		{
			CurrentLevelSoundData.OnEnterSubLevel(caller, DeathApPlayerData.Instance.GetSubLevelChunkData(0), DeathApPlayerData.Instance.GetSubLevelChunkGenerator(0));
		}
	}

	/// <summary>
	/// Unlike the other sound actions this does not check for a current level, so it also runs when
	/// none is set; sub-level quit is played before level quit.
	/// </summary>
	public void PlayQuitLevelSoundAction(MagicBehavior caller)
	{
		if (data && CurrentLevelSoundData)
		{
			CurrentLevelSoundData.OnQuitSubLevel(caller, DeathApPlayerData.Instance.GetSubLevelChunkData(0), DeathApPlayerData.Instance.GetSubLevelChunkGenerator(0));
			CurrentLevelSoundData.OnQuitLevel(caller);
		}
	}

	public void PlayQuitSubLevelSoundAction(MagicBehavior caller)
	{
		if (DeathApPlayerData.Instance.GetCurrentLevel(0) == null)
		{
			return;
		}
		if (data && CurrentLevelSoundData)
		{
			CurrentLevelSoundData.OnQuitSubLevel(caller, DeathApPlayerData.Instance.GetSubLevelChunkData(0), DeathApPlayerData.Instance.GetSubLevelChunkGenerator(0));
		}
	}

	/// <summary>
	/// Returns null when the current level name matches no entry, for example in the lobby or rest
	/// room.
	/// </summary>
	public DALevelManagerData.DALevelInfo GetCurrentLevelInfo()
	{
		string currentLevel = PlayerData.instance.GetCurrentLevel(0);
		for (int i = 0; i < data.levelList.Count; i++)
		{
			if (data.levelList[i].levelName == currentLevel)
			{
				return data.levelList[i];
			}
		}
		return null;
	}

	public DALevelManagerData.DALevelInfo GetLevelInfo(string levelName)
	{
		for (int i = 0; i < data.levelList.Count; i++)
		{
			if (data.levelList[i].levelName == levelName)
			{
				return data.levelList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// An unknown name returns 0, which is the index of the first level rather than a not-found
	/// value.
	/// </summary>
	public int GetLevelInfoIndex(string levelName)
	{
		for (int i = 0; i < data.levelList.Count; i++)
		{
			if (data.levelList[i].levelName == levelName)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns -1 when the current level is not in levelList.
	/// </summary>
	public int GetCurrentLevelIndex()
	{
		string currentLevel = PlayerData.instance.GetCurrentLevel(0);
		for (int i = 0; i < data.levelList.Count; i++)
		{
			if (data.levelList[i].levelName == currentLevel)
			{
				return i;
			}
		}
		return -1;
	}

	public int GetCurrentLevelDepth()
	{
		string currentLevel = PlayerData.instance.GetCurrentLevel(0);
		for (int i = 0; i < data.levelList.Count; i++)
		{
			if (data.levelList[i].levelName == currentLevel)
			{
				return data.levelList[i].levelDepth;
			}
		}
		return -1;
	}

	/// <summary>
	/// Sums seed, level index and sub-level: seed 100, level index 1, sub-level 2 gives 103.
	/// </summary>
	public int GetCurrentSubLevelSeed()
	{
		return GetCurrentLevelSeed() + GetCurrentLevelIndex() + CurrentSubLevel;
	}

	/// <summary>
	/// Flattens every world's asset list from the dependency map into one list.
	/// </summary>
	private List<AssetReference> GetAllLevelsDependencies(string[] filters = null, bool includeCommonLevels = true)
	{
		List<AssetReference> list = new List<AssetReference>();
		foreach (KeyValuePair<string, AssetReference[]> item in GetWorldDependenciesMap(filters, includeCommonLevels))
		{
			list.AddRange(item.Value);
		}
		return list;
	}

	/// <summary>
	/// Returns null when common levels are excluded and no level matches the filters. Reading
	/// RestRoomScene here also re-rolls CurrentRestRoom.
	/// </summary>
	public Dictionary<string, AssetReference[]> GetWorldDependenciesMap(string[] filters = null, bool includeCommonLevels = true)
	{
		Dictionary<string, AssetReference[]> dictionary = null;
		if (includeCommonLevels)
		{
			dictionary = new Dictionary<string, AssetReference[]>();
			List<AssetReference> list = new List<AssetReference>();
			list.Add(LobbyScene);
			list.Add(RestRoomScene.descriptor);
			list.Add(data.backupSceneDescriptor);
			dictionary.Add("Common", list.ToArray());
		}
		foreach (DALevelManagerData.DALevelInfo level in data.levelList)
		{
			if (LevelMatchFilters(level, filters))
			{
				if (dictionary == null)
				{
					dictionary = new Dictionary<string, AssetReference[]>();
				}
				// Dictionary.Add throws if two matching levels share a levelName.
				dictionary.Add(level.levelName, GetWorldDependencies(level));
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Collects the world descriptor, every sub-level chunk asset, and the normal and iconic
	/// generator descriptors of each mandatory chunk.
	/// </summary>
	public AssetReference[] GetWorldDependencies(DALevelManagerData.DALevelInfo worldInfo)
	{
		List<AssetReference> list = new List<AssetReference>();
		list.Add(worldInfo.descriptor);
		DALevelManagerData.DASubLevelInfo[] subLevels = worldInfo.subLevels;
		foreach (DALevelManagerData.DASubLevelInfo dASubLevelInfo in subLevels)
		{
			list.AddRange(dASubLevelInfo.chunkList.GetAllAssets());
		}
		foreach (DALevelManagerData.MandatoryChunk mandatoryChunk in worldInfo.mandatoryChunks)
		{
			list.AddRange(from info in mandatoryChunk.chunkData.descriptorList
				select info.genDescriptor);
			list.AddRange(from info in mandatoryChunk.chunkData.iconicDescriptorList
				select info.genDescriptor);
		}
		return list.ToArray();
	}

	/// <summary>
	/// A null filter array matches every level; otherwise a filter matches either by exact name or
	/// through FilterToLevelName.
	/// </summary>
	public bool LevelMatchFilters(DALevelManagerData.DALevelInfo level, string[] filters)
	{
		if (filters == null)
		{
			return true;
		}
		string[] array = filters;
		foreach (string text in array)
		{
			if (level.levelName == text)
			{
				return true;
			}
			if (level.levelName == FilterToLevelName(text))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// "world_2_x" becomes "World 2"; text containing "POC " or " Proof" becomes "Proof of
	/// Concept"; anything else returns the "!ERROR!" marker.
	/// </summary>
	public string FilterToLevelName(string filter)
	{
		Match match = worldNum_RGX.Match(filter);
		if (match.Success && int.TryParse(match.Groups["num"].Value, out var result))
		{
			return "World " + result;
		}
		match = worldPoC_RGX.Match(filter);
		if (match.Success)
		{
			return "Proof of Concept";
		}
		return "!ERROR!";
	}

	public override LevelDatabase.Entry[] GetDefaultLevels()
	{
		LevelDatabase.Entry[] worlds = LevelDatabase.GetWorlds();
		return worlds;
	}

	public override List<AssetReference> GetLevelsByFilters(string[] filters)
	{
		return GetAllLevelsDependencies(filters);
	}

	public override void UpdateUI()
	{
		// The assignment stores the seed first; a seed of 0 leaves the debug panel untouched.
		if ((seed = GetCurrentLevelSeed()) != 0)
		{
			DebugUIAll debugUIAll = (DebugUIAll)(object)SingletonNoEdit<UIModuleManager>.singleton.GetModule("DebugUI");
			toDebugString.value = seed.ToString();
			debugUIAll.DebugScriptToUiText["Seed"] = toDebugString;
			graphName.value = ((currentLevelLayout != null) ? currentLevelLayout.usedGraph.name : "null");
			debugUIAll.DebugScriptToUiText["Graph"] = graphName;
			chunkToDebugString.value = " " + PlayerData.instance.GetCurrentLevel(0);
			// Chunk and generator details are added only inside a world, since the lobby and rest
			// room have no sub-level info.
			if (!IsInLobby() && !IsInRestRoom())
			{
				LevelChunkData subLevelChunkData = DeathApPlayerData.Instance.GetSubLevelChunkData(0);
				string text = ((subLevelChunkData != null) ? subLevelChunkData.name : "NONE");
				AssetReferenceLevelGenDescriptor subLevelChunkGenerator = DeathApPlayerData.Instance.GetSubLevelChunkGenerator(0);
				string generatorName = ((subLevelChunkGenerator != null && subLevelChunkGenerator.GetLevelGenDescriptor != null) ? subLevelChunkGenerator.GetLevelGenDescriptor.name : "NONE");
				DebugUIDataStruc debugUIDataStruc = chunkToDebugString;
				debugUIDataStruc.value = debugUIDataStruc.value + $" | SubLevel : {CurrentSubLevel} \nChunk : {text} | Generator : {generatorName}";
			}
			debugUIAll.DebugScriptToUiText["Level Info"] = chunkToDebugString;
		}
	}

	/// <summary>
	/// The start action runs in every case, but the level modifiers are added only outside the rest
	/// room; AddUniqueModifier is used so repeat calls do not stack them.
	/// </summary>
	internal void ApplyLevelActions(string levelName, bool isInRestroom = false)
	{
		DALevelManagerData.DALevelInfo levelInfo = data.GetLevelInfo(levelName);
		if (levelInfo != null)
		{
			levelInfo.startLevelAction.Execute(this);
			if (!isInRestroom)
			{
				for (int i = 0; i < levelInfo.levelModifiers.Count; i++)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.AddUniqueModifier(levelInfo.levelModifiers[i].modifier);
				}
			}
		}
	}

	/// <summary>
	/// Only modifiers flagged removeAtEnd are removed; the rest stay active after the level ends.
	/// </summary>
	internal void ApplyEndOfLevelAction(string levelName)
	{
		DALevelManagerData.DALevelInfo levelInfo = data.GetLevelInfo(levelName);
		if (levelInfo != null)
		{
			levelInfo.quitLevelAction.Execute(this);
			for (int i = 0; i < levelInfo.levelModifiers.Count; i++)
			{
				if (levelInfo.levelModifiers[i].removeAtEnd)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(levelInfo.levelModifiers[i].modifier, false);
				}
			}
		}
	}

	/// <summary>
	/// Returns an empty string when no world descriptor has this GUID, such as for lobby or rest
	/// room descriptors.
	/// </summary>
	private string GetLevelNameFromGuid(string levelAssetGuid)
	{
		for (int i = 0; i < data.levelList.Count; i++)
		{
			if (data.levelList[i].descriptor.AssetGUID == levelAssetGuid)
			{
				return data.levelList[i].levelName;
			}
		}
		return "";
	}

	protected override void OnLevelGenerationDescriptorReferenceLoaded(UnityEngine.Object asset, LevelDatabase.AssetEntry entry)
	{
		// Marks generation as started before the base handler runs.
		LoadingSettings.completeLoadingData.GenerationStarted();
		base.OnLevelGenerationDescriptorReferenceLoaded(asset, entry);
		string levelNameFromGuid = GetLevelNameFromGuid(entry.Guid);
		// The current level name is overwritten only for world descriptors, so names set for the
		// lobby or rest room are kept.
		if (!string.IsNullOrEmpty(levelNameFromGuid))
		{
			currentLevelName = levelNameFromGuid;
			PlayerData.instance.SetCurrentLevel(currentLevelName);
		}
		// This checks the loaded GUID against every configured rest room without picking again.
		bool isInRestroom = data.restRoomScene.Any((DALevelManagerData.RestRoomInfo room) => room.descriptor.AssetGUID == entry.Guid);
		ApplyLevelActions(PlayerData.instance.GetCurrentLevel(0), isInRestroom);
	}

	/// <summary>
	/// A null descriptor or one with an empty GUID is replaced by the backup scene and logged.
	/// Sound switching is wrapped so an exception there is only logged and OnLoadLevelGenerator
	/// still fires.
	/// </summary>
	public void LoadLevelGenerator(AssetReferenceLevelGenDescriptor genDescriptor, bool initLootManager, LevelSoundData newLevelSoundData = null)
	{
		LoadingSettings.completeLoadingData.Init();
		LoadingSettings.completeLoadingData.LoadStarted();
		if (genDescriptor == null)
		{
			genDescriptor = data.backupSceneDescriptor;
			MagicDebug.DebugLogError("404 room");
		}
		else if (string.IsNullOrEmpty(genDescriptor.Guid))
		{
			genDescriptor = data.backupSceneDescriptor;
			MagicDebug.DebugLogError("nullNameDescriptor room - SHOULD NOT HAPPEN");
		}
		LevelManager.LoadGraphAndGenerate(genDescriptor);
		try
		{
			SwitchLevelSoundBank(genDescriptor, newLevelSoundData);
		}
		catch (Exception exception)
		{
			MagicDebug.DebugLogException(exception);
		}
		OnLoadLevelGenerator?.Invoke();
	}

	/// <summary>
	/// Passing the sound data already in use does nothing. New data plays the quit events for the
	/// old bank, then the enter events for the new one; null data quits the current bank and leaves
	/// none active.
	/// </summary>
	public void SwitchLevelSoundBank(AssetReferenceLevelGenDescriptor genDescriptor = null, LevelSoundData newLevelSoundData = null)
	{
		if (newLevelSoundData && CurrentLevelSoundData && CurrentLevelSoundData == newLevelSoundData)
		{
			return;
		}
		if (newLevelSoundData)
		{
			PlayQuitLevelSoundAction(null);
			CurrentLevelSoundData = newLevelSoundData;
			PlayEnterLevelSoundAction(null);
		}
		else
		{
			if (CurrentLevelSoundData)
			{
				PlayQuitLevelSoundAction(null);
			}
			CurrentLevelSoundData = null;
		}
	}

	/// <summary>
	/// The timer is initialised before loading; chunk data and sub-level info are then cleared and
	/// the level name is set to "Lobby".
	/// </summary>
	public void LoadLobby()
	{
		SingletonNoEdit<GameRunManager>.singleton.InitRunTimer();
		LoadLevelGenerator(LobbyScene, initLootManager: false, data.levelSoundData);
		CurrentChunkData = null;
		DeathApPlayerData.Instance.SetNullSubLevelInfo(0);
		DeathApPlayerData.Instance.SetCurrentLevel("Lobby");
	}

	/// <summary>
	/// StartNewRun randomises the seed before SetInitialSeed reads it. Sub-level 0 info is stored
	/// and level actions are applied before generation is requested, and the run counter is
	/// incremented last.
	/// </summary>
	public void LoadRunFirstLevel()
	{
		StartNewRun();
		DeathApPlayerData.Instance.SetInitialSeed(LevelGenerator.Instance.GetSettings.seed);
		ReinitDisableLevelGenDesc();
		DALevelManagerData.DALevelInfo firstLevel = data.GetFirstLevel();
		firstLevel.Reinit();
		CurrentChunkData = firstLevel.GetFirstSubLevel();
		DeathApPlayerData.Instance.SetCurrentLevel(firstLevel.levelName);
		LevelChunkData.GenDescriptorInfo randomLevelGenInfo = CurrentChunkData.GetRandomLevelGenInfo(0, firstLevel.IsSubLevelIconic(0));
		AssetReferenceLevelGenDescriptor levelGenDescFromGenDescriptorInfo = CurrentChunkData.GetLevelGenDescFromGenDescriptorInfo(randomLevelGenInfo);
		DeathApPlayerData.Instance.SetCurrentSubLevelInfo(0, CurrentChunkData, randomLevelGenInfo, firstLevel.categoryStatus);
		SingletonNoEdit<GameRunManager>.singleton.StartRun();
		SingletonNoEdit<BeforeElevatorManager>.singleton.StartRun();
		ApplyLevelActions(firstLevel.levelName);
		LoadLevelGenerator(levelGenDescFromGenDescriptorInfo, initLootManager: true, firstLevel.levelSoundData);
		SingletonNoEdit<LootManager>.singleton.OnNewWorldTransition();
		PersistentGameData.instance.allData.runCount++;
	}

	/// <summary>
	/// The target sub-level index is one past the stored index. When no generator info is given, a
	/// random one is chosen for that index, taking into account whether it is iconic.
	/// </summary>
	public void LoadNextSubLevel(LevelChunkData chunkData, LevelChunkData.GenDescriptorInfo genDescriptorInfo = null)
	{
		CurrentChunkData = chunkData;
		PlayQuitSubLevelSoundAction(null);
		int num = DeathApPlayerData.Instance.GetCurrentSubLevelIndex(0) + 1;
		if (genDescriptorInfo == null)
		{
			genDescriptorInfo = chunkData.GetRandomLevelGenInfo(num, GetCurrentLevelInfo().IsSubLevelIconic(num));
		}
		AssetReferenceLevelGenDescriptor levelGenDescFromGenDescriptorInfo = chunkData.GetLevelGenDescFromGenDescriptorInfo(genDescriptorInfo);
		// The chosen descriptor's GUID is recorded so IsLevelGenDescDisabled reports it for the
		// rest of the run.
		if (chunkData.disableLevelGenWhenChoose)
		{
			AddToDisableLevelGenDesc(levelGenDescFromGenDescriptorInfo.AssetGUID);
		}
		DeathApPlayerData.Instance.SetCurrentSubLevelInfo(num, chunkData, genDescriptorInfo, GetCurrentLevelInfo().categoryStatus);
		if (chunkData.disableCategoryWhenChoose)
		{
			GetCurrentLevelInfo().AddCategoryToDisable(chunkData.category);
		}
		// The seed is set after the new sub-level info is stored, so GetNextLevelSeed sees the
		// stored sub-level.
		LevelManager.InitializeSeedValue(GetNextLevelSeed());
		SingletonNoEdit<LootManager>.singleton.OnNextSubLevelTransition();
		LoadLevelGenerator(levelGenDescFromGenDescriptorInfo, initLootManager: true, data.GetLevelInfo(DeathApPlayerData.Instance.GetCurrentLevel(0)).levelSoundData);
		PlayEnterSubLevelSoundAction(null);
	}

	/// <summary>
	/// Jumps straight to the last sub-level of the named level and takes the last of its possible
	/// chunks; levelName must exist in levelList. restroomIndex is set to that level's index.
	/// </summary>
	public void LoadSelectedLevel(string levelName)
	{
		PlayQuitSubLevelSoundAction(null);
		DALevelManagerData.DALevelInfo levelInfo = GetLevelInfo(levelName);
		int levelInfoIndex = GetLevelInfoIndex(levelName);
		DeathApPlayerData.Instance.GetDeathApPlayerData().previousLevel = levelName;
		DeathApPlayerData.Instance.GetDeathApPlayerData().restroomIndex = levelInfoIndex;
		DeathApPlayerData.Instance.SetCurrentLevel(levelInfo.levelName);
		List<LevelChunkData> possibleChunks = levelInfo.subLevels[levelInfo.subLevels.Length - 1].GetPossibleChunks(Instance.GetCurrentSubLevelSeed(), new List<DALevelManagerData.MandatoryChunk>(), levelInfo, levelInfo.IsSubLevelIconic(levelInfo.subLevels.Length - 1));
		LevelChunkData levelChunkData = possibleChunks[possibleChunks.Count - 1];
		CurrentChunkData = levelChunkData;
		LevelChunkData.GenDescriptorInfo randomLevelGenInfo = levelChunkData.GetRandomLevelGenInfo(levelInfo.subLevels.Length - 1, levelInfo.IsSubLevelIconic(levelInfo.subLevels.Length - 1));
		DeathApPlayerData.Instance.SetCurrentSubLevelInfo(levelInfo.subLevels.Length - 1, levelChunkData, randomLevelGenInfo, levelInfo.categoryStatus);
		LevelManager.InitializeSeedValue(GetNextLevelSeed());
		SingletonNoEdit<LootManager>.singleton.OnNewWorldTransition();
		LoadLevelGenerator(randomLevelGenInfo.genDescriptor, initLootManager: true, levelInfo.levelSoundData);
		PlayEnterSubLevelSoundAction(null);
	}

	/// <summary>
	/// End-of-level actions and modifier removal run for the level being left before the name
	/// becomes "RestRoom", and restroomIndex advances by one. A chunk statistic is added only when
	/// statistics exist.
	/// </summary>
	public void LoadRestRoom()
	{
		PlayQuitSubLevelSoundAction(null);
		string currentLevel = PlayerData.instance.GetCurrentLevel(0);
		ApplyEndOfLevelAction(currentLevel);
		DeathApPlayerData.Instance.GetDeathApPlayerData().previousLevel = currentLevel;
		DeathApPlayerData.Instance.GetDeathApPlayerData().restroomIndex++;
		DeathApPlayerData.Instance.SetCurrentLevel("RestRoom");
		DeathApPlayerData.Instance.SetNullSubLevelInfo(0);
		if (DeathApPlayerData.Instance.GetDeathApPlayerData().statistics != null)
		{
			DeathApPlayerData.Instance.GetDeathApPlayerData().statistics.AddChunkInfo("Restroom", DeathApPlayerData.Instance.GetDeathApPlayerData().timer);
		}
		CurrentChunkData = null;
		// RestRoomScene is read once here so descriptor and sound data come from the same room.
		DALevelManagerData.RestRoomInfo restRoom = RestRoomScene;
		LoadLevelGenerator(restRoom.descriptor, initLootManager: false, restRoom.levelSoundData);
	}

	/// <summary>
	/// Resets the world and starts at its first sub-level. If that sub-level has no chunk, the
	/// descriptor stays null and LoadLevelGenerator falls back to the backup scene.
	/// </summary>
	public void LoadNextWorld(DALevelManagerData.DALevelInfo levelInfo)
	{
		PlayQuitSubLevelSoundAction(null);
		levelInfo.Reinit();
		CurrentChunkData = levelInfo.GetFirstSubLevel();
		DeathApPlayerData.Instance.SetCurrentLevel(levelInfo.levelName);
		LevelChunkData.GenDescriptorInfo randomLevelGenInfo = CurrentChunkData?.GetRandomLevelGenInfo(0, levelInfo.IsSubLevelIconic(0));
		AssetReferenceLevelGenDescriptor levelGenDescFromGenDescriptorInfo = CurrentChunkData?.GetLevelGenDescFromGenDescriptorInfo(randomLevelGenInfo);
		DeathApPlayerData.Instance.SetCurrentSubLevelInfo(0, CurrentChunkData, randomLevelGenInfo, levelInfo.categoryStatus);
		LevelManager.InitializeSeedValue(GetNextLevelSeed());
		ApplyLevelActions(levelInfo.levelName);
		SingletonNoEdit<LootManager>.singleton.OnNewWorldTransition();
		LoadLevelGenerator(levelGenDescFromGenDescriptorInfo, initLootManager: true, levelInfo.levelSoundData);
	}

	/// <summary>
	/// Any failed load is redirected to the backup scene descriptor.
	/// </summary>
	public override void OnLevelLoadingFailed()
	{
		base.OnLevelLoadingFailed();
		MagicDebug.DebugLogError("404 room");
		LevelManager.LoadGraphAndGenerate(data.backupSceneDescriptor);
	}

	/// <summary>
	/// Does nothing when no sound data is active.
	/// </summary>
	public void OnPlayerSpawned(MagicBehavior caller)
	{
		CurrentLevelSoundData?.Action(caller);
	}

	public void ReinitDisableLevelGenDesc()
	{
		disabledLevelGenDesc.Clear();
	}

	public void AddToDisableLevelGenDesc(string levelGenID)
	{
		if (!disabledLevelGenDesc.Contains(levelGenID))
		{
			disabledLevelGenDesc.Add(levelGenID);
		}
	}

	/// <summary>
	/// Compares against GUIDs added by LoadNextSubLevel for chunks flagged
	/// disableLevelGenWhenChoose.
	/// </summary>
	public bool IsLevelGenDescDisabled(string levelGenID)
	{
		return disabledLevelGenDesc.Contains(levelGenID);
	}

	protected override void Init()
	{
		// Layout loading is marked as started before the base initialisation, and save-dependent
		// data is preloaded afterwards only if the player data instance exists.
		LoadingSettings.completeLoadingData.LoadLayoutStarted();
		base.Init();
		DeathApPlayerData.Instance?.PreLoadSaveDependantData(0);
	}
}
