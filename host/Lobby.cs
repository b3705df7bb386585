using System.Collections.Generic;
using System.Linq;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.VFX;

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
        public const float RenovatorX = 14f;
        public const float RenovationSpotX = 12f;
        public const float DifficultyX = 18f;
        public const float PermaUpgradesX = 22f;
        /// <summary>The elevator into a run; its kiosk stands four steps before it.</summary>
        public const float ElevatorX = 34f;
        /// <summary>The elevator to the world's boss, from the permanent upgrades' second level.</summary>
        public const float BossElevatorX = 38f;
        public const float ResetWeaponsX = 0f;
        public const float EncyclopediaX = -2f;
        public const float ShowRoomX = -6f;
        public const float RecycleX = -10f;
        public const float ScytheX = -14f;
        public const float KeeperX = -18f;
        public const float SpotX = -22f;
        public const float BubbleX = -28f;
        public const float GiftX = -32f;
        public const float GalleryX = -36f;
        public const float BookStandX = 0f;
        public const float ArtefactSafeX = 26f;

        public static void Build()
        {
            Transform room = Room("Room_Lobby");
            Renovator();
            RenovationSpot(room);
            Difficulty();
            PermaUpgrades();
            LobbyElevator.Build(room, ElevatorX);
            RunFlowElevator.BuildBoss(room, At(BossElevatorX));
            DialogQuests.Contractor(At(ContractorX), DialogQuests.ContractorRich, DialogQuests.ContractorRegular);
            CodexScene.EncyclopediaKeeper(At(EncyclopediaX));
            WeaponsShowRoom.Build(At(ShowRoomX));
            Recycler();
            ScytheChoice();
            DialogQuests.Keeper(At(KeeperX)).openDialogActions = new GameAction[] { RunAchievements.Interact("Keeper") };
            DialogQuests.Spot(At(SpotX), DialogQuests.LobbySpot);
            NPCDialogManagerBehaviour bubble = DialogQuests.BubbleNpc(At(BubbleX), DialogQuests.BubbleSpot, 1f);
            bubble.openDialogActions = bubble.openDialogActions.Append(RunAchievements.Interact("Bubble")).ToArray();
            DialogQuests.Gift(At(GiftX));
            CodexScene.Gallery(At(GalleryX), ContractsData.Weapon);
            BookPrefab.Stand(room, At(BookStandX));
            WorldElementsDoors.ArtefactSafe(At(ArtefactSafeX), 1);
            WeaponsReset(room);
        }

        /// <summary>
        /// Left of where the player comes out, a zone that gives the player back the default
        /// scythe alone, its rest gauge empty, its statuses gone and its life whole.
        /// </summary>
        private static void WeaponsReset(Transform room)
        {
            GameObject go = new GameObject("ResetWeaponsZone");
            go.SetActive(false);
            go.transform.SetParent(room, false);
            go.transform.position = At(ResetWeaponsX);
            go.AddComponent<MagicCustomController>();
            BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(1f, 3f);
            zone.offset = new Vector2(0f, 1.5f);
            ResetWeaponsTrigger reset = go.AddComponent<ResetWeaponsTrigger>();
            reset.weaponFlag = ForgeSettings.Instance.defaultScythe;
            reset.actionsWhenResetting = new GameAction[0];
            go.SetActive(true);
        }

        /// <summary>The recycle NPC: near it the recycle menu shows; interacting lets the player pick a weapon to recycle.</summary>
        private static void Recycler()
        {
            RecycleNPC npc = Npc<RecycleNPC>("RecycleNPC", RecycleX);
            npc.recycleMenuUI = WeaponsScreens.Recycle;
            npc.isCloseCollider = Zone("NearZone", npc.transform, 3f);
            npc.gameObject.SetActive(true);
        }

        /// <summary>The scythe choice NPC, shown from the fourth run: touching it opens the choice the first time, the interaction after.</summary>
        private static void ScytheChoice()
        {
            ScytheSelNPC npc = Npc<ScytheSelNPC>("ScytheSelNPC", ScytheX);
            npc.scytheUI = WeaponsScreens.ScytheSelection;
            npc.artAnimator = npc.gameObject.AddComponent<Animator>();
            npc.isCloseCollider = Zone("NearZone", npc.transform, 3f);
            npc.autoInputCollider = Zone("AutoInput", npc.transform, 2f);
            npc.inputListener.gameObject.SetActive(false);
            npc.gameObject.SetActive(true);
        }

        /// <summary>
        /// The renovator: interacting opens its menu (module "RenovatorUI"), a slot per lobby spot
        /// with its items, up and down to pick, Validate to buy or choose one, Pause to leave.
        /// </summary>
        private static void Renovator()
        {
            RenovatorNPC npc = Npc<RenovatorNPC>("RenovatorNPC", RenovatorX);
            npc.isCloseCollider = Zone("NearZone", npc.transform, 3f);
            npc.possiblesSentences.Add(ContractsData.Term("NPC/Renovator_Hello", "Renovations!"));
            npc.TMPRenovatorNPCText = FirstScene.Text("Sentence", npc.transform);
            npc.animator = npc.gameObject.AddComponent<Animator>();
            npc.renovatorModuleUI = ContractsScene.BuildRenovator(FirstScene.UI("RenovatorCanvas", npc.transform, typeof(Canvas)).transform);
            npc.gameObject.SetActive(true);
        }

        /// <summary>The lobby's spot of the renovation slot, left of the renovator: the chosen item's visual stands there.</summary>
        private static void RenovationSpot(Transform room)
        {
            GameObject spot = new GameObject("RenovatorObjectSlot");
            spot.SetActive(false);
            spot.transform.SetParent(room, false);
            spot.transform.position = At(RenovationSpotX);
            spot.AddComponent<MagicCustomController>();
            RenovatorObjectSlot slot = spot.AddComponent<RenovatorObjectSlot>();
            slot.associatedSlotData = ContractsData.RenovationSlot;
            slot.visualFolder = spot.transform;
            spot.SetActive(true);
        }

        /// <summary>
        /// The difficulty NPC: near it the current difficulty's title shows; interacting lets the
        /// player pick another unlocked difficulty (left and right), chosen on leaving (cancel).
        /// </summary>
        private static void Difficulty()
        {
            DifficultyNPC npc = Npc<DifficultyNPC>("DifficultyNPC", DifficultyX);
            npc.isCloseCollider = Zone("NearZone", npc.transform, 3f);
            npc.frameRenderer = npc.gameObject.AddComponent<SpriteRenderer>();
            foreach (DifficultySystemData.Difficulty difficulty in DifficultySystemManager.singleton.data.difficulties)
            {
                npc.spriteDifficulties.Add(new Sprite { name = "Difficulty" + difficulty.ID });
            }
            GameObject effect = new GameObject("DifficultyEffect");
            effect.transform.SetParent(npc.transform, false);
            npc.difficultyEffect = effect.AddComponent<VisualEffect>();
            npc.onOpenMenuAction = new GameAction[0];
            npc.onDifficultyChange = new GameAction[0];
            Transform canvas = FirstScene.UI("DifficultyCanvas", npc.transform, typeof(Canvas)).transform;
            npc.nearDifficultyModuleUI = DeathAndBoss.Filled(FirstScene.Module<DifficultySmallUI>("DifficultySmall", canvas));
            DifficultyMenuUI menu = FirstScene.Module<DifficultyMenuUI>("DifficultyMenu", canvas);
            menu.moduleName = "DifficultyMenu";
            // One line for an effect's description, as easy mode's.
            menu.difficultyEffects.Add(FirstScene.Text("DifficultyEffectText", menu.transform));
            npc.difficultyModuleUI = DeathAndBoss.Filled(menu);
            // Each difficulty chosen is told on the HUD.
            List<DifficultyModuleUI.DifficultyLevelAction> told = new List<DifficultyModuleUI.DifficultyLevelAction>();
            foreach (DifficultySystemData.Difficulty difficulty in DifficultySystemManager.singleton.data.difficulties)
            {
                DisplayNotificationAction tell = ScriptableObject.CreateInstance<DisplayNotificationAction>();
                tell.messageFormat = ContractsData.Term("UI/Notification/Difficulty", "Chosen: {0}");
                tell.formatArgument = new[] { difficulty.difficultyTitleTerm };
                told.Add(new DifficultyModuleUI.DifficultyLevelAction { onSelectAction = new GameAction[] { tell } });
            }
            menu.onSelectSpecificDiffAction = told.ToArray();
            npc.gameObject.SetActive(true);
        }

        /// <summary>The permanent upgrades' machine: interacting shows the player's level and the upgrade of each level.</summary>
        private static void PermaUpgrades()
        {
            GPE_PermaUpgrade gpe = Npc<GPE_PermaUpgrade>("GPE_PermaUpgrade", PermaUpgradesX);
            gpe.influenceTarget = gpe.gameObject.AddComponent<LockCameraActivable>();
            GameObject go = FirstScene.UI("PermaUpgrades", FirstScene.UI("PermaUpgradesCanvas", gpe.transform, typeof(Canvas)).transform);
            go.SetActive(false);
            PermaUpgradesUI menu = go.AddComponent<PermaUpgradesUI>();
            menu.moduleName = "PermaUpgrades";
            menu.levelTerm = ContractsData.Term("UI/PermaUpgrades/Level", "Level {0}");
            menu.scrollRect = FirstScene.UI("Scroll", go.transform).AddComponent<ScrollRect>();
            menu.scrollRect.viewport = (RectTransform)FirstScene.UI("Viewport", menu.scrollRect.transform).transform;
            menu.scrollRect.content = (RectTransform)FirstScene.UI("Content", menu.scrollRect.viewport).transform;
            menu.contentTransform = menu.scrollRect.content;
            // The row prefab is active, as the menu instantiates it as is; its holder keeps it asleep.
            GameObject holder = new GameObject("PermaUpgradeSlotPrefab");
            holder.SetActive(false);
            Object.DontDestroyOnLoad(holder);
            GameObject slot = FirstScene.UI("PermaUpgradeSlot", holder.transform);
            slot.AddComponent<PermanentUpgradeUISlot>().lvlTerm = menu.levelTerm;
            DeathAndBoss.Filled(slot.GetComponent<PermanentUpgradeUISlot>());
            // Active, as the prefab is: the rows made from it show.
            slot.SetActive(true);
            menu.slotPrefab = slot;
            menu.parent = gpe;
            // The player waits while it is open, as the menu maps hold its moves.
            menu.onOpenMenuActions = new GameAction[] { PlayerStateAction.To("Wait") };
            menu.onCloseMenuActions = new GameAction[] { PlayerStateAction.To("NormalMovement") };
            DeathAndBoss.Filled(menu);
            // Inactive until shown and again once hidden: its Update reads cancel unchecked.
            menu.destroyDisableAfterTime = 0.01f;
            gpe.permaUpgradeUI = menu;
            gpe.gameObject.SetActive(true);
        }

        /// <summary>An NPC of the lobby, still inactive, with its interaction point and no prompt module.</summary>
        private static T Npc<T>(string name, float x) where T : GameplayNPC<GameplayNPCData>
        {
            InputListener listener = WorldElements.Interactable(name, At(x));
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            T npc = root.AddComponent<T>();
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "";
            ContractsData.Set(npc, "data", data);
            npc.inputListener = listener;
            return npc;
        }

        /// <summary>A zone of the given width around the parent that tells when the player enters and leaves it.</summary>
        private static CollidingEnumerator Zone(string name, Transform parent, float width)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            BoxCollider2D zone = go.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(width, 3f);
            zone.offset = new Vector2(0f, 1.5f);
            CollidingEnumerator enumerator = go.AddComponent<CollidingEnumerator>();
            enumerator.zone = zone;
            enumerator.controllerTypes.Add("Player");
            return enumerator;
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
            spawnerObject.SetActive(false);
            spawnerObject.transform.SetParent(room.transform);
            spawnerObject.transform.position = new Vector3(2f, 2f, 0f);
            spawnerObject.AddComponent<MagicCustomController>();
            DAPlayerSpawner spawner = spawnerObject.AddComponent<DAPlayerSpawner>();
            spawner.toSpawnOnStart = new List<MagicAsset> { PlayerPrefab.Asset() };
            LobbySpawner(spawnerObject, spawner);
            spawnerObject.SetActive(true);
            return room.transform;
        }

        /// <summary>
        /// The lobby's own spawner: the player comes out in the spawn cinematic, a second long,
        /// whose last signal gives the player back its control and the pause menu its input.
        /// </summary>
        private static void LobbySpawner(GameObject spawnerObject, DAPlayerSpawner spawner)
        {
            WorldCinematics.EnsureCinematicManager();
            LobbyPlayerSpawnerBehaviour lobbySpawner = spawnerObject.AddComponent<LobbyPlayerSpawnerBehaviour>();
            lobbySpawner.playerspawner = spawner;
            GameObject cinematic = new GameObject("SpawnCinematic");
            cinematic.transform.SetParent(spawnerObject.transform, false);
            PlayableDirector director = cinematic.AddComponent<PlayableDirector>();
            director.playableAsset = TimelineCinematics.Timeline("LobbySpawn", 1d, (0.9d, () =>
            {
                PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("NormalMovement");
                lobbySpawner.ResetPlayerRoot();
            }));
            lobbySpawner.customTimeline = cinematic.AddComponent<DA_CustomTimelineCinematic>();
            lobbySpawner.customTimeline.director = director;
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
