/*
 * Maps each scene name the game may load to the builder that fills it, so this must run before any
 * of those loads. Some names are literals and others come from RunData and the room classes. The
 * two fight rooms and the two arena rooms are registered by index into their arrays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The game's other scenes, registered by name so that a scene load the game asks for builds
    /// that scene's objects; a scene not registered loads empty.
    /// </summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
            SceneManager.RegisterScene("Room_Lobby", RunSummary.BuildLobby);
            SceneManager.RegisterScene("Room_RestRoom", RestRoom.Build);
            // Room_Backup uses the generic room builder, which is given its own name.
            SceneManager.RegisterScene("Room_Backup", () => RunFlow.BuildRoom("Room_Backup"));
            SceneManager.RegisterScene(RunData.StartRoom, RunFlow.BuildStartRoom);
            SceneManager.RegisterScene(RunData.FightRooms[0], RunRooms.BuildFightRoom);
            SceneManager.RegisterScene(RunData.FightRooms[1], RunRooms.BuildFightRoomB);
            // Both arena rooms share one builder and differ only in the float passed with their
            // name.
            SceneManager.RegisterScene(RunData.ArenaRooms[0], () => RunFlow.BuildArenaRoom(RunData.ArenaRooms[0], 10f));
            SceneManager.RegisterScene(RunData.ArenaRooms[1], () => RunFlow.BuildArenaRoom(RunData.ArenaRooms[1], -8f));
            SceneManager.RegisterScene(RunData.TrapRoom, RunRooms.BuildTrapRoom);
            SceneManager.RegisterScene(RunData.ForgeRoom, RunRooms.BuildForgeRoom);
            SceneManager.RegisterScene(RunData.ForgeSecretRoom, RunRooms.BuildForgeSecretRoom);
            SceneManager.RegisterScene(RunData.MiniBossRoom, RunRooms.BuildMiniBossRoom);
            SceneManager.RegisterScene(EconomyRoom.Room, EconomyRoom.Build);
            SceneManager.RegisterScene(DeathAndBoss.BossRoom, DeathAndBoss.BuildBossRoom);
        }
    }
}
