// Stand-in for the game engine: scenes by name, built by what the host registers; loads and unloads at the
// start of the next frame, as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal sealed class SceneRecord
        {
            public int handle;
            public string name;
            public string path;
            public int buildIndex;
            public bool loaded;
        }

        internal const int DontDestroyOnLoadHandle = 1;
        private static readonly List<string> buildOrder = new List<string>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<int, SceneRecord> records = new Dictionary<int, SceneRecord>();
        private static readonly List<SceneRecord> loadedScenes = new List<SceneRecord>();
        private static readonly List<Action> pending = new List<Action>();
        private static int nextHandle;
        private static SceneRecord active;
        private static SceneRecord building;

        static SceneManager()
        {
            Reset();
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Registers what builds the scene of that name; the order of registration gives the build index.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name))
            {
                buildOrder.Add(name);
            }
            builders[name] = build;
        }

        public static int sceneCount => loadedScenes.Count;

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loadedScenes[index].handle);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active.handle);
        }

        public static Scene GetSceneByName(string name)
        {
            SceneRecord record = loadedScenes.Find(s => s.name == name);
            return new Scene(record?.handle ?? 0);
        }

        public static Scene GetSceneByPath(string scenePath)
        {
            SceneRecord record = loadedScenes.Find(s => s.path == scenePath || s.name == System.IO.Path.GetFileNameWithoutExtension(scenePath));
            return new Scene(record?.handle ?? 0);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            // Progress reads 0.9 at once here, while in Unity it rises as the scene loads and
            // stops at 0.9 only while allowSceneActivation is false.
            operation.SetProgress(0.9f);
            Action load = null;
            load = () =>
            {
                if (!operation.allowSceneActivation)
                {
                    pending.Add(load);
                    return;
                }
                Load(sceneName, mode);
                operation.Complete();
            };
            pending.Add(load);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneRecord record = Record(scene.handle);
            if (record == null || !record.loaded || record.handle == DontDestroyOnLoadHandle)
            {
                throw new ArgumentException("Scene to unload is invalid");
            }
            AsyncOperation operation = new AsyncOperation();
            // Here even the last loaded scene gets unloaded, while Unity refuses to unload the
            // last loaded scene and only logs a warning.
            pending.Add(() =>
            {
                Unload(record);
                operation.Complete();
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneRecord record = Record(scene.handle);
            if (record == null || !record.loaded || record.handle == DontDestroyOnLoadHandle)
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            }
            SceneRecord previousActive = active;
            active = record;
            activeSceneChanged?.Invoke(new Scene(previousActive.handle), scene);
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            SceneRecord record = Record(scene.handle);
            if (record == null || !record.loaded)
            {
                throw new ArgumentException("Scene is invalid.");
            }
            if (go.transform.parent != null)
            {
                throw new ArgumentException("Gameobject is not a root in a scene");
            }
            go.sceneHandle = record.handle;
        }

        internal static SceneRecord Record(int handle)
        {
            return records.TryGetValue(handle, out SceneRecord record) ? record : null;
        }

        /// <summary>The scene that a new game object goes to: the one being built, else the active one.</summary>
        internal static int NewObjectSceneHandle => (building ?? active).handle;

        internal static void ProcessPending()
        {
            Action[] batch = pending.ToArray();
            pending.Clear();
            foreach (Action action in batch)
            {
                action();
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            records.Clear();
            loadedScenes.Clear();
            nextHandle = 0;
            building = null;
            records[DontDestroyOnLoadHandle] = new SceneRecord { handle = ++nextHandle, name = "DontDestroyOnLoad", path = "", buildIndex = -1, loaded = true };
            active = NewRecord("");
        }

        private static SceneRecord NewRecord(string name)
        {
            SceneRecord record = new SceneRecord { handle = ++nextHandle, name = name, path = name, buildIndex = buildOrder.IndexOf(name), loaded = true };
            records[record.handle] = record;
            loadedScenes.Add(record);
            return record;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single || !active.loaded)
            {
                foreach (SceneRecord old in loadedScenes.ToArray())
                {
                    Unload(old);
                }
            }
            SceneRecord previousActive = active;
            SceneRecord record = NewRecord(sceneName);
            // With every scene unloaded, the one loaded next becomes the active one.
            if (mode == LoadSceneMode.Single || !active.loaded)
            {
                active = record;
            }
            SceneRecord outer = building;
            building = record;
            EngineLoop.BeginDefer();
            try
            {
                // A name with no registered builder still loads here as an empty scene, while
                // Unity logs an error for a scene that is not in the build settings and loads
                // nothing.
                if (builders.TryGetValue(sceneName, out Action build))
                {
                    build();
                }
            }
            finally
            {
                building = outer;
                EngineLoop.EndDefer();
            }
            Time.levelLoadTime = Time.scaledTime;
            Scene scene = new Scene(record.handle);
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single || !active.loaded)
            {
                activeSceneChanged?.Invoke(new Scene(previousActive.handle), scene);
            }
        }

        private static void Unload(SceneRecord record)
        {
            if (!record.loaded)
            {
                return;
            }
            foreach (GameObject root in new Scene(record.handle).GetRootGameObjects())
            {
                EngineLoop.DestroyNow(root);
            }
            record.loaded = false;
            loadedScenes.Remove(record);
            if (active == record && loadedScenes.Count > 0)
            {
                active = loadedScenes[0];
            }
            sceneUnloaded?.Invoke(new Scene(record.handle));
        }
    }
}
