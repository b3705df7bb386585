using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The run's part of the first scene (the level manager with its level data, the run manager,
    /// the run modelers) and the room scenes that the level descriptors name.
    /// </summary>
    public static class RunScene
    {
        /// <summary>
        /// The game's managers that a run and the save's apply step reach, each with plain data
        /// (its data class's defaults); one already on the managers object is kept.
        /// </summary>
        public static void AddManagers(GameObject managers)
        {
            // They live for the whole game: the title scene is unloaded once the first room loads.
            UnityEngine.Object.DontDestroyOnLoad(managers);
            Ensure<GlobalStatusManager>(managers);
            Ensure<GlobalDataModifierManager>(managers);
            Ensure<SpawnBlockerManager>(managers);
            Ensure<MoneyManager>(managers);
            Ensure<LuckManager>(managers);
            Ensure<LootManager>(managers);
            Ensure<CursesManager>(managers);
            Ensure<UnlockedItemManager>(managers);
            Ensure<DialogManager>(managers);
            Ensure<ContractorManager>(managers);
            Ensure<ContractorInsightManager>(managers);
            Ensure<DA_GameRunEventListenerMaster>(managers);
            Ensure<WorkerGuideManager>(managers);
            Ensure<ObjectSpotManager>(managers);
            DifficultySystemData difficulties = Ensure<DifficultySystemManager>(managers).data;
            if (difficulties.difficulties.Count == 0)
            {
                difficulties.difficulties.Add(new DifficultySystemData.Difficulty { ID = 0 });
            }
            Ensure<SavedStatisticsManager>(managers).data.allGeneralStats = RunAchievements.GeneralStatistics();
            EconomyRoom.SoulCounterEvents(Ensure<SoulCounterManager>(managers).data);
            Ensure<RenovatorManager>(managers);
            Ensure<PermanentUpgradesManager>(managers);
            Ensure<BeforeElevatorManager>(managers);
            DA_GameRunManager runs = Ensure<DA_GameRunManager>(managers);
            runs.endOfRunData = RunAchievements.EndOfRunData();
            // Each run started (a new slot, the lobby's elevator) sends the run-start event once, which the achievements and the soul counter listen for.
            GameAction startRun = RunAchievements.Send<DA_StartRunGameRunEventCreator>();
            runs.OnRunStart += () => startRun.Action(runs);
            Ensure<DALevelManager>(managers).data = RunData.Build();

            WithData(ForgeSettings.Instance);

            GameObject modelers = new GameObject("RunModelers");
            modelers.transform.SetParent(managers.transform);
            RunModelerManager modeler = WithData(modelers.AddComponent<RunModelerManager>());
            modeler.weaponOddsModeler = WithData(modelers.AddComponent<WeaponOddsModeler>());
            modeler.chunkOddsModeler = WithData(modelers.AddComponent<ChunkOddsModeler>());
        }

        /// <summary>A room: its area, floor and walls, and the spawner of the player.</summary>
        public static void BuildRoom(string name)
        {
            if (ResourceLoader.Load(PlayerPrefab.Asset()) == null)
            {
                UnityEngine.Object.DontDestroyOnLoad(PlayerPrefab.Register());
            }
            GameObject room = new GameObject(name);
            room.AddComponent<RoomData>().area = new Rect(-20f, -2f, 40f, 16f);
            Menus.RoomIcon(room.transform, room.GetComponent<RoomData>().area);
            TestRoom.Build().transform.SetParent(room.transform);
            GameObject spawnerObject = new GameObject("PlayerSpawner");
            spawnerObject.transform.SetParent(room.transform);
            spawnerObject.transform.position = new Vector3(2f, 2f, 0f);
            DAPlayerSpawner spawner = spawnerObject.AddComponent<DAPlayerSpawner>();
            spawner.toSpawnOnStart = new List<MagicAsset> { PlayerPrefab.Asset() };
        }

        private static T Ensure<T>(GameObject managers) where T : Component
        {
            T component = managers.GetComponent<T>();
            return component ? component : WithData(managers.AddComponent<T>());
        }

        /// <summary>
        /// Fills the serialized fields left empty as the engine does when it loads an asset (lists,
        /// arrays and serializable classes are never null) and gives each data asset field an asset
        /// of its type with its defaults, filled the same way, a few levels down.
        /// </summary>
        private static T WithData<T>(T component) where T : UnityEngine.Object
        {
            Fill(component, 3);
            return component;
        }

        private static void Fill(object target, int depth)
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                Type type = field.FieldType;
                bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsDefined(typeof(NonSerializedAttribute), false);
                if (!serialized || type.IsAbstract || field.GetValue(target) != null)
                {
                    continue;
                }
                object value = null;
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    value = ScriptableObject.CreateInstance(type);
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type != typeof(string))
                {
                    value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                }
                if (value == null)
                {
                    continue;
                }
                field.SetValue(target, value);
                if (depth > 1 && !type.IsArray && !type.IsGenericType)
                {
                    Fill(value, depth - 1);
                }
            }
        }
    }
}
