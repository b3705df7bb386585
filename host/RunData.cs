using System.Collections.Generic;
using Magic.Generator;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The plainest level data of a run (the game ships it as assets): one world of five sub-levels
    /// (the start; the fights, the arena and the traps; the forge and the mini boss; the shop; the boss), each chunk a
    /// level of one room drawn from its candidates (the forge's also has a secret room), plus the lobby, the rest room and the backup room. Each
    /// level descriptor is registered by its address, as the engine's addressables would hold it.
    /// </summary>
    public static class RunData
    {
        public const string WorldName = "World 1";
        public const string StartRoom = "Room_W1_Start";
        public static readonly string[] FightRooms = { "Room_W1_Fight", "Room_W1_FightB" };
        public static readonly string[] ArenaRooms = { "A_W1_Arena", "A_W1_ArenaB" };
        public const string TrapRoom = "Room_W1_Traps";
        public const string ForgeRoom = "Room_W1_Forge";
        public const string ForgeSecretRoom = "Room_W1_ForgeSecret";
        public const string MiniBossRoom = "Room_W1_MiniBoss";

        /// <summary>The chunk categories of the level data, as the category list shows them.</summary>
        public static readonly string[] Categories = { "Start", "Fight", "Arena", "Traps", "Forge", "MiniBoss", "Shop", "Boss", "Restroom" };

        public static DALevelManagerData Build()
        {
            DALevelManagerData data = ScriptableObject.CreateInstance<DALevelManagerData>();
            data.name = "DALevelManagerData";
            data.lobbyDescriptor = Descriptor("Lobby", "Room_Lobby");
            data.restRoomScene = new[] { new DALevelManagerData.RestRoomInfo { descriptor = Descriptor("RestRoom", "Room_RestRoom") } };
            data.backupSceneDescriptor = Descriptor("Backup", "Room_Backup");
            data.onFinishLoading = new GameAction[0];

            DALevelManagerData.DALevelInfo world = new DALevelManagerData.DALevelInfo
            {
                levelName = WorldName,
                localizeLevelName = WorldName,
                levelDepth = 1,
                descriptor = Descriptor("W1", StartRoom),
                iconicSettings = new DALevelManagerData.IconicChunkSettings { appearSubLevelIndex = new int[0] },
                mandatoryChunks = new DALevelManagerData.MandatoryChunk[0],
                categoryStatus = new DALevelManagerData.CategoryStatusInfo[0],
                startLevelAction = new GameAction[0],
                quitLevelAction = new GameAction[] { QuitWorld() },
                levelModifiers = new List<DALevelManagerData.LevelModifier>(),
                unlockQuest = new DALevelManagerData.UnlockQuest { unlockQuests = new List<UnlockLevelQuestData>() },
            };
            // Each floor (sub-level) offers its chunks in the elevator's menu, drawn by the run's seed;
            // each chunk's room is drawn from its candidates by the same seed.
            world.subLevels = new[]
            {
                SubLevel(1, Chunk("W1_Start", "Start", StartRoom)),
                SubLevel(3, Chunk("W1_Fight", "Fight", FightRooms), Chunk("W1_Arena", "Arena", ArenaRooms), Chunk("W1_Traps", "Traps", TrapRoom)),
                SubLevel(2, WithSecretRoom(Chunk("W1_Forge", "Forge", ForgeRoom), ForgeSecretRoom), Chunk("W1_MiniBoss", "MiniBoss", MiniBossRoom)),
                SubLevel(1, Chunk("W1_Shop", "Shop", EconomyRoom.Room)),
                SubLevel(1, Chunk("W1_Boss", "Boss", DeathAndBoss.BossRoom)),
            };
            // The rest room's elevator leads on to the next world: the only one, again.
            world.possibleLevelTransitions.Add(new DALevelManagerData.DALevelTransision { levelName = WorldName });
            data.levelList.Add(world);
            data.proofOfConceptLevel = WorldName;
            data.firstLevel = WorldName;
            return data;
        }

        /// <summary>
        /// Leaving the world for the rest room takes the run's spells and curses away. The action
        /// runs once the floor is gone, before the rest room's player spawns, so it waits a second
        /// for that player.
        /// </summary>
        private static GameAction QuitWorld()
        {
            ResetPlayerStuffGameAction reset = ScriptableObject.CreateInstance<ResetPlayerStuffGameAction>();
            reset.statusToRemoveException = new List<GenericStatusData>();
            reset.delay = 1f;
            return reset;
        }

        /// <summary>A floor whose elevator menu offers <paramref name="offered"/> of its chunks.</summary>
        private static DALevelManagerData.DASubLevelInfo SubLevel(int offered, params LevelChunkData[] chunks)
        {
            RandomList list = ScriptableObject.CreateInstance<RandomList>();
            foreach (LevelChunkData chunk in chunks)
            {
                list.allAssets.allAssets.Add(new DALevelChunkManager.LevelChunkAndWeight { chunkData = chunk });
            }
            return new DALevelManagerData.DASubLevelInfo { chunkList = list, chunkCount = new Vector2Int(offered, offered) };
        }

        /// <summary>A chunk whose one generator builds a level of one room, drawn from the candidates; kept in the save database.</summary>
        public static LevelChunkData Chunk(string name, string category, params string[] roomScenes)
        {
            LevelChunkData chunk = ScriptableObject.CreateInstance<LevelChunkData>();
            chunk.name = name;
            chunk.chunkName = name;
            chunk.category = category;
            chunk.descriptorList = new[] { new LevelChunkData.GenDescriptorInfo { genDescriptor = Descriptor(name, roomScenes), ID = 0 } };
            chunk.iconicDescriptorList = new LevelChunkData.GenDescriptorInfo[0];
            ScriptableSaveDatabase.Instance.savedObjects.Add(chunk);
            return chunk;
        }

        /// <summary>The chunk's level with a second room, in a secret slot.</summary>
        private static LevelChunkData WithSecretRoom(LevelChunkData chunk, string roomScene)
        {
            LevelDescriptor.RoomSlot slot = new LevelDescriptor.RoomSlot { isSecret = true };
            slot.candidates.Add(new LevelDescriptor.RoomCandidate { sceneName = roomScene });
            ((LevelDescriptor)chunk.descriptorList[0].genDescriptor.GetLevelGenDescriptor).slots.Add(slot);
            return chunk;
        }

        /// <summary>A level descriptor of one room slot, registered at its address.</summary>
        public static AssetReferenceLevelGenDescriptor Descriptor(string name, params string[] roomScenes)
        {
            LevelDescriptor descriptor = ScriptableObject.CreateInstance<LevelDescriptor>();
            descriptor.name = name;
            LevelDescriptor.RoomSlot slot = new LevelDescriptor.RoomSlot { isFinishRoom = true };
            foreach (string roomScene in roomScenes)
            {
                slot.candidates.Add(new LevelDescriptor.RoomCandidate { sceneName = roomScene });
            }
            descriptor.slots.Add(slot);
            string guid = "level/" + name;
            Addressables.Register(guid, descriptor);
            return new AssetReferenceLevelGenDescriptor { Guid = guid };
        }
    }
}
