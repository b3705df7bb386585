using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.VFX;

namespace Host
{
    /// <summary>
    /// Still more of a level room's elements as its scene holds them: shortcuts and the player's
    /// shortcut radial menu, a pair of fast doors, a timed one-way platform, a trap that shoots
    /// while the player stands in its zone, a periodic spike trap, and an enemy crushed against walls.
    /// </summary>
    public static class WorldElementsMore
    {
        public const string BackShortcutKey = "ShortcutBack";
        public const string SpikeState = "Attack";

        /// <summary>
        /// What the first scene holds for shortcuts: the controllers' register on the managers, the
        /// return point asset, and the canvas's radial menu module of six slices.
        /// </summary>
        public static void AddShortcuts(GameObject managers, Transform canvas)
        {
            managers.AddComponent<RegisterControllerHandler>();
            GameObject back = Shortcut("BACK", Vector3.zero).gameObject;
            back.SetActive(false);
            Object.DontDestroyOnLoad(back);
            Addressables.Register(BackShortcutKey, back);
            RadialMenu(canvas);
        }

        /// <summary>The player prefab's shortcut manager, which teleports to its return point asset.</summary>
        public static ShortcutManager Shortcuts(GameObject player)
        {
            ShortcutManager manager = player.AddComponent<ShortcutManager>();
            manager.data = ScriptableObject.CreateInstance<ShortcutManagerData>();
            manager.data.enemyNearGameAction = new GameAction[0];
            manager.ToDoOnTeleport = new GameAction[0];
            manager.ToDoOnArriving = new GameAction[0];
            manager.anim = player.GetComponent<PlayerControllerAnimation>();
            manager.previousPositionTpPrefab = new MagicAsset(BackShortcutKey);
            return manager;
        }

        private static DAShortcutRadialMenuUI RadialMenu(Transform canvas)
        {
            GameObject root = FirstScene.UI("ShortcutMenu", canvas);
            root.SetActive(false);
            DAShortcutRadialMenuUI menu = root.AddComponent<DAShortcutRadialMenuUI>();
            menu.onItemSelected = new GameAction[0];
            menu.arrow = FirstScene.UI("Arrow", root.transform).transform;
            menu.centralText = FirstScene.UI("Name", root.transform).AddComponent<TextMeshProUGUI>();
            for (int i = 0; i < menu.maxButton; i++)
            {
                GameObject slice = FirstScene.UI("Slice" + i, root.transform);
                RadialMenuButton button = slice.AddComponent<RadialMenuButton>();
                button.selectionImage = slice.AddComponent<Image>();
                button.iconTransform = FirstScene.UI("Icon", slice.transform).transform;
                button.buttonIcon = button.iconTransform.gameObject.AddComponent<Image>();
                menu.buttons.Add(button);
            }
            root.SetActive(true);
            return menu;
        }

        /// <summary>A shortcut statue, unlocked when the player walks into it; its room's teleporter register.</summary>
        public static GPE_Shortcut Shortcut(string name, Vector3 position)
        {
            if (TeleporterManager.singleton == null)
            {
                // Kept across rooms, so a room without teleporters still has its register.
                Object.DontDestroyOnLoad(new GameObject("TeleporterManager").AddComponent<DATeleportManager>().gameObject);
            }
            GameObject root = WorldMore.Controller("Shortcut" + name, position, "GPE");
            BoxCollider2D zone = root.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(2f, 3f);
            zone.offset = new Vector2(0f, 1.5f);
            GPE_Shortcut shortcut = root.AddComponent<GPE_Shortcut>();
            shortcut.idReference = "Shortcut";
            shortcut.teleporterName = name;
            shortcut.ToDoOnUnlocked = new GameAction[0];
            root.SetActive(true);
            return shortcut;
        }

        /// <summary>A fast door of the given id; interacting at it takes the player to its partner.</summary>
        public static FastDoorBehaviour FastDoor(int id, Vector3 position)
        {
            if (FastDoorManager.singleton == null)
            {
                new GameObject("FastDoorManager").AddComponent<FastDoorManager>().registeredDoors = new List<FastDoorBehaviour>();
            }
            InputListener listener = WorldElements.Interactable("FastDoor", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            GameObject renderer = WorldMore.Child("Renderer", root);
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = renderer.AddComponent<Animator>();
            anim.rendererObjects.Add(renderer);
            FastDoorBehaviour door = root.AddComponent<FastDoorBehaviour>();
            door.ID = id;
            door.onActivate = new GameAction[0];
            door.inputListener = listener;
            door.anim = anim;
            door.openAnimName = "Open";
            door.closeAnimName = "Close";
            door.delayBeforeFadeOut = 0.2f;
            door.delayBeforeFadeIn = 0.2f;
            root.SetActive(true);
            return door;
        }

        /// <summary>A one-way platform, four cells wide to its left, on and off in turn, in the room's cells.</summary>
        public static TimedPlatformBehaviour TimedPlatform(Vector3 position, float on, float off)
        {
            GameObject root = WorldMore.Controller("TimedPlatform", position, "GPE");
            TimedPlatformBehaviour platform = root.AddComponent<TimedPlatformBehaviour>();
            BoxCollider2D box = root.AddComponent<BoxCollider2D>();
            box.size = new Vector2(5f, 0.5f);
            box.offset = new Vector2(-2f, 0.25f);
            platform.platformCollider = box;
            platform.changeTileType = root.AddComponent<ChangeTileTypeBehavior>();
            platform.VFX_On = WorldMore.Child("VfxOn", root).AddComponent<VisualEffect>();
            platform.VFX_Off = WorldMore.Child("VfxOff", root).AddComponent<VisualEffect>();
            platform.OnActivate = new GameAction[0];
            platform.OnDeactivate = new GameAction[0];
            platform.data = ScriptableObject.CreateInstance<TimedPlatformData>();
            platform.data.timeStaysActive = on;
            platform.data.timeStaysDeactivated = off;
            platform.data.startingState = true;
            platform.data.isOneWay = true;
            root.SetActive(true);
            return platform;
        }

        /// <summary>A trap striking the box above it each cooldown while the player is in its zone.</summary>
        public static TriggerTrapShootBehaviour ShootTrap(Vector3 position, float damage, float cooldown)
        {
            GameObject root = WorldMore.Controller("ShootTrap", position, "GPE");
            TriggerTrapShootBehaviour trap = root.AddComponent<TriggerTrapShootBehaviour>();
            trap.fight = WorldMore.Striker(root, damage);
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = WorldMore.Child("Renderer", root).AddComponent<Animator>();
            trap.anim = anim;
            trap.data = ScriptableObject.CreateInstance<TriggerTrapShootData>();
            trap.data.cooldown = cooldown;
            trap.data.delayBeforeShoot = 0.1f;
            GameObject zone = WorldMore.Child("Detector", root);
            BoxCollider2D detector = zone.AddComponent<BoxCollider2D>();
            detector.isTrigger = true;
            detector.size = new Vector2(6f, 3f);
            detector.offset = new Vector2(0f, 1.5f);
            zone.AddComponent<TriggerPlayerDetectActivatorBehaviour>().toActivate = trap;
            root.SetActive(true);
            return trap;
        }

        /// <summary>
        /// Spikes that rise each cooldown after their warning and strike the player over them; the
        /// attack clip's end event, on their animator's child, lowers them.
        /// </summary>
        public static PeriodicDamageTrigger Spikes(Vector3 position, float damage, float cooldown, float warning)
        {
            GameObject root = WorldMore.Controller("Spikes", position, "GPE");
            GameObject visual = WorldMore.Child("Visual", root);
            Animator animator = visual.AddComponent<Animator>();
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = animator;
            UIStateAnimation clip = visual.AddComponent<UIStateAnimation>();
            clip.animator = animator;
            clip.parameter = SpikeState;
            clip.state = SpikeState;
            clip.length = 0.5f;
            clip.endEvent = nameof(PeriodicDamageTriggerAnimEventHolder.EndOfAttack);
            PeriodicDamageTrigger spikes = root.AddComponent<PeriodicDamageTrigger>();
            visual.AddComponent<PeriodicDamageTriggerAnimEventHolder>().periodicDamage = spikes;
            spikes.controllerAnim = anim;
            spikes.colliderGO = WorldMore.Child("HitBox", root);
            BoxCollider2D box = spikes.colliderGO.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 1f);
            box.offset = new Vector2(0f, 0.5f);
            // The spikes' fight collider strikes the player while the box is up; their fight never attacks.
            ClassicFightComponent fight = root.AddComponent<ClassicFightComponent>();
            fight.allAttackSetGroups = ScriptableObject.CreateInstance<ASG_Group>();
            fight.allAttackSetGroups.allData.SetDefaultData(ScriptableObject.CreateInstance<AttackSetGroup>());
            FightCollider fightCol = spikes.colliderGO.AddComponent<FightCollider>();
            FightColliderData colData = ScriptableObject.CreateInstance<FightColliderData>();
            colData.targetControllerTypes.Add("Player");
            fightCol.allData.SetDefaultData(colData);
            fightCol.CurrentDamage = damage;
            fightCol.atkCols.Add(box);
            spikes.colliderGO.SetActive(false);
            spikes.data = ScriptableObject.CreateInstance<PeriodicDamageTriggerData>();
            spikes.data.attackCooldown = cooldown;
            spikes.data.preparationAnimationTimer = warning;
            root.SetActive(true);
            return spikes;
        }

        /// <summary>An enemy whose walls are read from the room's cells, thrown back by a hit, which a wall crushes, for lifeRatio percent of its life, when ejected into it.</summary>
        public static WallCrushBehaviour CrushableEnemy(Vector3 position, float lifeRatio)
        {
            GameObject root = EnemyPrefab.Build(position).gameObject;
            root.SetActive(false);
            root.AddComponent<PatternDetector>();
            root.AddComponent<WallCheckPatternController>();
            WallCrushBehaviour crush = root.AddComponent<WallCrushBehaviour>();
            crush.data = ScriptableObject.CreateInstance<WallCrushData>();
            crush.data.onCrushAction = new GameAction[0];
            crush.data.wallCrushDamageRatio.defaultValue = lifeRatio;
            // A light enemy: a hit throws it back.
            root.GetComponent<DamageReceiver>().ejectionOnHit = new EjectionData { ejectionDirection = Vector2.right };
            root.SetActive(true);
            return crush;
        }
    }
}
