using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// An arena as an arena room holds it: the start zone, a ground spawner on each side, the
    /// camera frame (a virtual camera), the reward spot, a door on each side (open until the arena starts) and its waves (two, of one then two enemies).
    /// </summary>
    public static class RunFlowArena
    {
        public static DA_GPEArenaManager Build(Transform room, Vector3 start)
        {
            GameObject root = new GameObject("Arena");
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.AddComponent<MagicCustomController>();
            DA_GPEArenaManager arena = root.AddComponent<DA_GPEArenaManager>();

            BoxCollider2D zone = DeathAndBoss.Child("ArenaStart", root, start).AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(2f, 6f);
            zone.offset = new Vector2(0f, 3f);
            arena.StartColliders.Add(zone);
            arena.SpawnersGround.Add(DeathAndBoss.Child("SpawnerLeft", root, start + new Vector3(-5f, 0f, 0f)).AddComponent<GPEArenaSpawnEnnemies>());
            arena.SpawnersGround.Add(DeathAndBoss.Child("SpawnerRight", root, start + new Vector3(5f, 0f, 0f)).AddComponent<GPEArenaSpawnEnnemies>());
            // Where the player camera would stand over the start, at its depth.
            arena.cameraFrame = DeathAndBoss.Child("CameraFrame", root, start + new Vector3(0f, 2f, -15f));
            // The frame's virtual camera: while the arena is on, the clip planes count it.
            arena.cameraFrame.AddComponent<Cinemachine.CinemachineVirtualCamera>();
            arena.cameraFrame.AddComponent<LinkVirtualCameraToWorldClipPlanes>();
            arena.cameraFrame.SetActive(false);
            arena.rewardSpawnPosition = DeathAndBoss.Child("RewardSpot", root, start + new Vector3(0f, 1f, 0f)).transform;
            foreach (float side in new[] { -7f, 6f })
            {
                LeverDoorBehavior door = DeathAndBoss.Child("Door", root, start + new Vector3(side, 0f, 0f)).AddComponent<LeverDoorBehavior>();
                door.doorCollider = door.gameObject.AddComponent<BoxCollider2D>();
                ((BoxCollider2D)door.doorCollider).size = new Vector2(1f, 6f);
                ((BoxCollider2D)door.doorCollider).offset = new Vector2(0f, 3f);
                door.startOpen = true;
                arena.doors.Add(door);
            }

            arena.arenaData = ScriptableObject.CreateInstance<ArenaSeed>();
            arena.arenaData.wavesData.Add(Wave(1));
            arena.arenaData.wavesData.Add(Wave(2));
            arena.onArenaCleared.Add(RunAchievements.Send<ClearArenaGameRunEventCreator>());
            root.SetActive(true);
            return arena;
        }

        private static DA_WavesData Wave(int enemies)
        {
            DA_WavesData wave = ScriptableObject.CreateInstance<DA_WavesData>();
            for (int i = 0; i < enemies; i++)
            {
                wave.groundEnemies.Add(new MagicAsset(RunRooms.GroundEnemy));
            }
            return wave;
        }
    }
}
