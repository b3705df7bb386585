using I2.Loc;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The run's flow after its first room: the platform services on the managers object (the
    /// Discord rich presence, the analytics), the enemy assets, the world's and the categories' name terms, and
    /// the run's rooms: each holds the elevator the player arrives by, some also the elevator to the
    /// next floor or an arena.
    /// </summary>
    public static class RunFlow
    {
        public static void AddManagers(GameObject managers)
        {
            managers.AddComponent<DiscordManager>();
            managers.AddComponent<DAAnalytics>();
            RunRooms.RegisterEnemies();
            // The world's and the chunk categories' shown names; their words are not part of the scripts.
            LanguageSourceData terms = new LanguageSourceData();
            terms.AddLanguage("English", "en");
            terms.AddTerm(RunData.WorldName).Languages = new[] { RunData.WorldName };
            foreach (string category in RunData.Categories)
            {
                terms.AddTerm(category).Languages = new[] { category };
            }
            LocalizationManager.AddSource(terms);
        }

        /// <summary>
        /// A room the player is spawned into: the elevator the player arrives by at the player
        /// spawner, whose ShowPlayer makes the player playable and gives the pause menu its input back.
        /// </summary>
        public static Transform BuildRoom(string name)
        {
            RunScene.BuildRoom(name);
            Transform room = GameObject.Find(name).transform;
            RunFlowElevator.BuildArrival(room, new Vector3(2f, 0f, 0f), room.GetComponentInChildren<DAPlayerSpawner>());
            return room;
        }

        /// <summary>The run's first room: also the elevator to the next floor at its right end, and the tutorial NPC at x -5 (its zone from -11 to 1), whose exit zone is at x 9.</summary>
        public static void BuildStartRoom()
        {
            Transform room = BuildRoom(RunData.StartRoom);
            RunFlowElevator.Build(room, new Vector3(12f, 0f, 0f));
            DialogQuests.Tutorial(room, new Vector3(-5f, 0f, 0f), new Vector3(9f, 0f, 0f), 3f);
        }

        /// <summary>An arena room: its arena, starting at startX, which the room's generator centres on its start.</summary>
        public static void BuildArenaRoom(string name, float startX)
        {
            Transform room = BuildRoom(name);
            room.gameObject.AddComponent<CenterArenaGenerator>();
            RunFlowArena.Build(room, new Vector3(startX, 0f, 0f));
            RunFlowElevator.Build(room, new Vector3(17f, 0f, 0f));
        }
    }
}
