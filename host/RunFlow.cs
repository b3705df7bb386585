using I2.Loc;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The run's flow after its first room: the platform services on the managers object (the
    /// Discord rich presence, the analytics), the arena enemy asset, the world's name term, and
    /// the rooms that hold an elevator or an arena.
    /// </summary>
    public static class RunFlow
    {
        public const string StartRoom = "Room_W1_Start";
        public const string ArenaRoom = "A_W1_Arena";

        public static void AddManagers(GameObject managers)
        {
            managers.AddComponent<DiscordManager>();
            managers.AddComponent<DAAnalytics>();
            GameObject enemy = RunFlowArena.EnemyAsset();
            Object.DontDestroyOnLoad(enemy);
            Addressables.Register(enemy.name, enemy);
            // The world's shown name; its words are not part of the scripts.
            LanguageSourceData terms = new LanguageSourceData();
            terms.AddLanguage("English", "en");
            terms.AddTerm(RunData.WorldName).Languages = new[] { RunData.WorldName };
            LocalizationManager.AddSource(terms);
        }

        /// <summary>
        /// The run's first room: the elevator the player arrives by at the player spawner, and the
        /// elevator to the next floor at its right end.
        /// </summary>
        public static void BuildStartRoom()
        {
            RunScene.BuildRoom(StartRoom);
            Transform room = GameObject.Find(StartRoom).transform;
            RunFlowElevator.BuildArrival(room, new Vector3(2f, 0f, 0f), room.GetComponentInChildren<DAPlayerSpawner>());
            RunFlowElevator.Build(room, new Vector3(12f, 0f, 0f));
        }

        /// <summary>An arena room: its arena, which the room's generator centres on its start.</summary>
        public static void BuildArenaRoom()
        {
            RunScene.BuildRoom(ArenaRoom);
            GameObject room = GameObject.Find(ArenaRoom);
            room.AddComponent<CenterArenaGenerator>();
            RunFlowArena.Build(room.transform, new Vector3(10f, 0f, 0f));
        }
    }
}
