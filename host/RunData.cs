using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents.Actions;
using Magic.Generator;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The plainest level data of a run (the game ships it as assets): one world of two sub-levels,
    /// each sub-level a chunk of one room, plus the lobby, the rest room and the backup room. Each
    /// level descriptor is registered by its address, as the engine's addressables would hold it.
    /// </summary>
    public static class RunData
    {
        public const string WorldName = "World 1";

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
                descriptor = Descriptor("W1", "Room_W1_Start"),
                iconicSettings = new DALevelManagerData.IconicChunkSettings { appearSubLevelIndex = new int[0] },
                mandatoryChunks = new DALevelManagerData.MandatoryChunk[0],
                categoryStatus = new DALevelManagerData.CategoryStatusInfo[0],
                startLevelAction = new GameAction[] { ScriptableObject.CreateInstance<SendGameRunEventAction>() },
                quitLevelAction = new GameAction[0],
                levelModifiers = new List<DALevelManagerData.LevelModifier>(),
                unlockQuest = new DALevelManagerData.UnlockQuest { unlockQuests = new List<UnlockLevelQuestData>() },
            };
            // Entering the world sends the run-start event, which the achievements listen for.
            ((SendGameRunEventAction)world.startLevelAction[0]).creator = ScriptableObject.CreateInstance<DA_StartRunGameRunEventCreator>();
            world.subLevels = new[]
            {
                SubLevel(Chunk("W1_Start", "Start", "Room_W1_Start")),
                SubLevel(Chunk("W1_Fight", "Fight", "Room_W1_Fight"), Chunk("W1_Arena", "Arena", "A_W1_Arena")),
                SubLevel(Chunk("W1_Boss", "Boss", DeathAndBoss.BossRoom)),
            };
            data.levelList.Add(world);
            data.proofOfConceptLevel = WorldName;
            data.firstLevel = WorldName;
            return data;
        }

        private static DALevelManagerData.DASubLevelInfo SubLevel(params LevelChunkData[] chunks)
        {
            RandomList list = ScriptableObject.CreateInstance<RandomList>();
            foreach (LevelChunkData chunk in chunks)
            {
                list.allAssets.allAssets.Add(new DALevelChunkManager.LevelChunkAndWeight { chunkData = chunk });
            }
            return new DALevelManagerData.DASubLevelInfo { chunkList = list, chunkCount = new Vector2Int(chunks.Length, chunks.Length) };
        }

        /// <summary>A chunk whose one generator builds a level of one room.</summary>
        public static LevelChunkData Chunk(string name, string category, string roomScene)
        {
            LevelChunkData chunk = ScriptableObject.CreateInstance<LevelChunkData>();
            chunk.name = name;
            chunk.chunkName = name;
            chunk.category = category;
            chunk.descriptorList = new[] { new LevelChunkData.GenDescriptorInfo { genDescriptor = Descriptor(name, roomScene), ID = 0 } };
            chunk.iconicDescriptorList = new LevelChunkData.GenDescriptorInfo[0];
            return chunk;
        }

        /// <summary>A level descriptor of one room slot, registered at its address.</summary>
        public static AssetReferenceLevelGenDescriptor Descriptor(string name, string roomScene)
        {
            LevelDescriptor descriptor = ScriptableObject.CreateInstance<LevelDescriptor>();
            descriptor.name = name;
            LevelDescriptor.RoomSlot slot = new LevelDescriptor.RoomSlot { isFinishRoom = true };
            slot.candidates.Add(new LevelDescriptor.RoomCandidate { sceneName = roomScene });
            descriptor.slots.Add(slot);
            string guid = "level/" + name;
            Addressables.Register(guid, descriptor);
            return new AssetReferenceLevelGenDescriptor { Guid = guid };
        }
    }
}
