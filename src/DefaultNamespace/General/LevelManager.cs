/*
 * A level load starts from LoadGraphAndGenerate, which cancels any load still running and runs
 * LoadLevel as a coroutine on the singleton. The coroutine keeps IsInLevelTransition true until it
 * finishes, records the room scenes it loads so the next load can unload them, and resets
 * CurrentRoom so the first room entered afterwards raises onEnterRoom. Its seed comes from the
 * generator settings and is drawn at random only when no seed was set beforehand. The virtual
 * members are empty hooks for a subclass: failure handling, descriptor notification, UI and the
 * first player position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic.Generator;
using Magic.Helpers;
using Magic.RoomEditor;
using Magic.SceneManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;

namespace DefaultNamespace.General
{
    /// <summary>
    /// Loads a level: its descriptor by address, its layout generated with the level seed, then
    /// each room scene additively through LoadScheduler (so UnloadAll unloads it), raising
    /// onChangeLevel, then for each room runs its generators and raises onRoomLoaded, and last
    /// onAllRoomsLoaded. The rooms of the previous level are unloaded first.
    /// </summary>
    public class LevelManager : SingletonMagic<LevelManager>
    {
        /// <summary>
        /// Set by LoadLevel, and the source of GetCurrentLevelSeed once a level has been generated.
        /// </summary>
        public LevelLayout currentLevelLayout;

        public Action<RoomData> onRoomLoaded;

        public Action<RoomData> onEnterRoom;

        public Action onAllRoomsLoaded;

        public Action onChangeLevel;

        /// <summary>
        /// Set by StartNewRun or ForceIsNewRun, and cleared once a layout has been generated.
        /// </summary>
        protected bool isNewRun;

        /// <summary>
        /// Names of the room scenes the last load brought in; the next load unloads them one by one
        /// before generating.
        /// </summary>
        private readonly List<string> loadedRoomScenes = new List<string>();

        /// <summary>
        /// The running LoadLevel coroutine, or null when idle or after a failed load.
        /// </summary>
        private Coroutine loading;

        public bool IsInLevelTransition { get; set; }

        public RoomData CurrentRoom { get; private set; }

        public override void Awake()
        {
            base.Awake();
            Init();
        }

        protected virtual void Init()
        {
        }

        public virtual bool GetFirstPlayerPosition(out Vector3 pos)
        {
            pos = Vector3.zero;
            return false;
        }

        public virtual int GetCurrentLevelSeed()
        {
            // Before any layout exists, the generator settings' seed is returned instead.
            return currentLevelLayout ? currentLevelLayout.generationSeed : LevelGenerator.Instance.GetSettings.seed;
        }

        public virtual void StartNewRun(bool fromSplash = false)
        {
            isNewRun = true;
        }

        public void ForceIsNewRun()
        {
            isNewRun = true;
        }

        public virtual LevelDatabase.Entry[] GetDefaultLevels()
        {
            return LevelDatabase.GetWorlds();
        }

        public virtual List<AssetReference> GetLevelsByFilters(string[] filters)
        {
            List<AssetReference> levels = new List<AssetReference>();
            foreach (LevelDatabase.Entry entry in GetDefaultLevels())
            {
                // A null filter array keeps every entry; otherwise an entry is kept only when its
                // Name matches a filter exactly, and repeated filters still add it once.
                if (filters == null || Array.IndexOf(filters, entry.Name) >= 0)
                    levels.Add(new AssetReference(entry.Guid));
            }
            return levels;
        }

        public virtual void UpdateUI()
        {
        }

        /// <summary>
        /// LoadLevel calls this when the descriptor does not resolve to a LevelDescriptor; the base
        /// version only ends the transition.
        /// </summary>
        public virtual void OnLevelLoadingFailed()
        {
            IsInLevelTransition = false;
        }

        protected virtual void OnLevelGenerationDescriptorReferenceLoaded(UnityEngine.Object asset, LevelDatabase.AssetEntry entry)
        {
        }

        /// <summary>
        /// The next level is generated with this seed, whatever the generator settings held.
        /// </summary>
        public static void InitializeSeedValue(int seed)
        {
            LevelGenerator.Settings settings = LevelGenerator.Instance.GetSettings;
            settings.seed = seed;
            // With the flag set, LoadLevel uses this seed instead of drawing a random one.
            settings.seedValueIsInitialized = true;
        }

        public static void LoadGraphAndGenerate(AssetReferenceLevelGenDescriptor descriptor)
        {
            LevelManager manager = singleton;
            if (manager == null)
            {
                MagicDebug.DebugLogError("No level manager to load " + descriptor);
                return;
            }
            // Room scenes the cancelled load had already recorded stay in loadedRoomScenes, so the
            // new load unloads them.
            if (manager.loading != null)
                manager.StopCoroutine(manager.loading);
            manager.loading = manager.StartCoroutine(manager.LoadLevel(descriptor));
        }

        private IEnumerator LoadLevel(AssetReferenceLevelGenDescriptor descriptor)
        {
            IsInLevelTransition = true;
            EventManager.SendMessage(LevelData.LEVEL_EXIT);
            foreach (string sceneName in loadedRoomScenes)
            {
                // LoadScheduler.UnloadAll (quit, death) may have unloaded them already.
                AsyncOperation unload = SceneManager.GetSceneByName(sceneName).isLoaded ? SceneManager.UnloadSceneAsync(sceneName) : null;
                while (unload != null && !unload.isDone)
                    yield return null;
            }
            loadedRoomScenes.Clear();
            CurrentRoom = null;

            // A null reference, or one that does not resolve to a LevelDescriptor, ends the load
            // through the failure hook.
            LevelDescriptor levelDescriptor = descriptor?.GetLevelGenDescriptor as LevelDescriptor;
            if (levelDescriptor == null)
            {
                loading = null;
                OnLevelLoadingFailed();
                yield break;
            }
            OnLevelGenerationDescriptorReferenceLoaded(levelDescriptor, new LevelDatabase.AssetEntry { Guid = descriptor.Guid });

            LevelGenerator.Settings settings = LevelGenerator.Instance.GetSettings;
            // A seed is drawn only once; the flag is never cleared in this class, so later loads
            // reuse settings.seed unless InitializeSeedValue changes it.
            if (!settings.seedValueIsInitialized)
            {
                settings.RandomizeSeed();
                settings.seedValueIsInitialized = true;
            }
            // The debug seed, when enabled, takes precedence over the regular one.
            int seed = settings.IsDebugSeed ? settings.DebugSeed : settings.seed;
            // A save made in this level generates it again from the same seed.
            if (PlayerData.instance != null && PlayerData.instance.allPlayersData.Count > 0)
                PlayerData.instance.allPlayersData[0].currentSeed = seed;
            currentLevelLayout = LevelGenerator.Instance.Generate(levelDescriptor, seed);
            isNewRun = false;
            // Raised once the layout exists but before any of its room scenes has loaded.
            onChangeLevel?.Invoke();

            // Rooms load one after another in layout order, and each room's index in the layout
            // becomes its runtimeIndexInGraph.
            for (int i = 0; i < currentLevelLayout.rooms.Count; i++)
            {
                string sceneName = currentLevelLayout.rooms[i].sceneName;
                bool loaded = false;
                // Each room is the active scene as it loads, so what its objects make at their start stays in it.
                LoadScheduler.LoadScene(sceneName, scenes =>
                {
                    loaded = true;
                    SceneManager.SetActiveScene(scenes[0]);
                }, LoadSceneMode.Additive, null, null);
                // The callback sets this flag, so the coroutine waits here until LoadScheduler
                // reports the scene loaded.
                while (!loaded)
                    yield return null;
                loadedRoomScenes.Add(sceneName);
                foreach (GameObject root in SceneManager.GetSceneByName(sceneName).GetRootGameObjects())
                {
                    // Inactive RoomData components are included as well.
                    foreach (RoomData room in root.GetComponentsInChildren<RoomData>(true))
                    {
                        room.runtimeIndexInGraph = i;
                        room.isSecret = currentLevelLayout.rooms[i].isSecret;
                        EditorRoomData editorRoom = ScriptableObject.CreateInstance<EditorRoomData>();
                        editorRoom.sceneName = sceneName;
                        // The size is counted in whole cells, rounded up: an area 10 wide with a
                        // cellSize of 4 gives 2.5, which becomes 3.
                        editorRoom.size = new Vector2Int(Mathf.CeilToInt(room.area.width / room.cellSize), Mathf.CeilToInt(room.area.height / room.cellSize));
                        foreach (RoomGenerator generator in room.GetComponentsInChildren<RoomGenerator>(true))
                            generator.Generate(room, editorRoom);
                        // Raised only after every generator of this room has run.
                        onRoomLoaded?.Invoke(room);
                    }
                }
            }
            loading = null;
            IsInLevelTransition = false;
            onAllRoomsLoaded?.Invoke();
            EventManager.SendMessage(RuntimeLevelBuilder.Message.RL_END, true);
        }

        /// <summary>
        /// Raises onEnterRoom when the room differs from the one the player was last in.
        /// </summary>
        public void EnterRoom(RoomData room)
        {
            // A null room or the current room is ignored; because a load resets CurrentRoom to
            // null, the first room entered afterwards always raises the event.
            if (room == null || room == CurrentRoom)
                return;
            CurrentRoom = room;
            onEnterRoom?.Invoke(room);
        }
    }
}
