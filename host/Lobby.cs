using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The lobby scene, "Room_Lobby": a long hall where the player comes out at x = 2, with the
    /// lobby's NPCs along the floor, each at its own x, four steps apart.
    /// </summary>
    public static class Lobby
    {
        public const float ContractorX = 6f;
        public const float RunSummaryX = 10f;
        public const float EncyclopediaX = -2f;
        public const float ShowRoomX = -6f;
        public const float KeeperX = -18f;
        public const float SpotX = -22f;
        public const float BubbleX = -28f;
        public const float GalleryX = -36f;

        public static void Build()
        {
            Transform room = Room("Room_Lobby");
            DialogQuests.Contractor(At(ContractorX), DialogQuests.ContractorRich).transform.SetParent(room);
            CodexScene.EncyclopediaKeeper(At(EncyclopediaX)).transform.SetParent(room);
            WeaponsShowRoom.Build(At(ShowRoomX)).transform.SetParent(room);
            WorldDialogs.Npc("Keeper", At(KeeperX), DialogQuests.KeeperTalk).transform.SetParent(room);
            DialogQuests.Spot(At(SpotX), DialogQuests.LobbySpot).transform.SetParent(room);
            DialogQuests.BubbleNpc(At(BubbleX), DialogQuests.BubbleTalk, 1f).transform.SetParent(room);
            CodexScene.Gallery(At(GalleryX), ContractsData.Weapon).transform.SetParent(room);
        }

        private static Vector3 At(float x)
        {
            return new Vector3(x, 0f, 0f);
        }

        /// <summary>The hall: its area, floor and end walls, and the spawner of the player.</summary>
        private static Transform Room(string name)
        {
            if (ResourceLoader.Load(PlayerPrefab.Asset()) == null)
            {
                Object.DontDestroyOnLoad(PlayerPrefab.Register());
            }
            GameObject room = new GameObject(name);
            room.AddComponent<RoomData>().area = new Rect(-40f, -2f, 80f, 16f);
            Menus.RoomIcon(room.transform, room.GetComponent<RoomData>().area);
            Solid("Floor", room.transform, new Vector2(0f, -1f), new Vector2(80f, 2f));
            Solid("WallLeft", room.transform, new Vector2(-41f, 5f), new Vector2(2f, 14f));
            Solid("WallRight", room.transform, new Vector2(41f, 5f), new Vector2(2f, 14f));
            GameObject spawnerObject = new GameObject("PlayerSpawner");
            spawnerObject.transform.SetParent(room.transform);
            spawnerObject.transform.position = new Vector3(2f, 2f, 0f);
            spawnerObject.AddComponent<DAPlayerSpawner>().toSpawnOnStart = new List<MagicAsset> { PlayerPrefab.Asset() };
            return room.transform;
        }

        private static void Solid(string name, Transform parent, Vector2 position, Vector2 size)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().size = size;
        }
    }
}
