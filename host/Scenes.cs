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
            SceneManager.RegisterScene("Room_RestRoom", () => RunFlow.BuildRoom("Room_RestRoom"));
            SceneManager.RegisterScene("Room_Backup", () => RunFlow.BuildRoom("Room_Backup"));
            SceneManager.RegisterScene("Room_W1_Start", RunFlow.BuildStartRoom);
            SceneManager.RegisterScene("Room_W1_Fight", () => RunFlowElevator.Build(RunFlow.BuildRoom("Room_W1_Fight"), new Vector3(12f, 0f, 0f)));
            SceneManager.RegisterScene("A_W1_Arena", RunFlow.BuildArenaRoom);
            SceneManager.RegisterScene(DeathAndBoss.BossRoom, DeathAndBoss.BuildBossRoom);
        }
    }
}
