using System.Collections.Generic;
using System.Linq;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The run's rooms after the first, each the plain room with the elevator the player arrives by
    /// and the elevator to the next floor: the fight rooms with the spawners of the enemy assets and
    /// a fight zone, the trap room with its level elements, the forge room with the elements the
    /// player hits and the doors that carry it, the mini boss room with its traps and camera zone.
    /// </summary>
    public static class RunRooms
    {
        public const string GroundEnemy = "GroundEnemy";
        public const string FlyingEnemy = "FlyingEnemy";
        public const string ChargingFlyer = "ChargingFlyer";
        public const string KeepAwayEnemy = "KeepAwayEnemy";
        public const string PlatformEnemy = "PlatformEnemy";
        public const string MiniBoss = "MiniBoss";
        public const float EnemyLife = 30f;
        public const float EnemyDamage = 10f;
        public const float BurnDamage = 2f;
        public const float SlowRatio = 0.5f;
        /// <summary>The maximum life a hit of the platform's enemy takes for the rest of the run.</summary>
        public const float PermanentDamage = 5f;
        public const float LeverX = 5f;
        public const float PlatformEnemyX = -10f;
        public const float KeyDoorX = 8f;
        public const float BarrierX = 6.5f;
        public const float SecretDoorX = -2f;
        public const float FlowerX = -5f;
        public const float AnimaStationX = 8.5f;
        public const float WakingTrapX = -19f;
        public const int AnimaStationPrice = 10;
        public const float ZipLineX = -3f;
        public const float TimedPlatformX = -14f;
        public const float HookPointX = -6f;
        public const float MiniBossX = -8f;
        public const float FrostTrapX = -4f;
        public const float BreakableX = -6f;
        public const float BreakableLife = 30f;
        public const float SecretRoomY = 20f;
        public const float SecretPropX = 3f;
        public const float WeaponChestX = 6f;
        public const float LootSpotX = 18f;
        public static readonly Vector3 ChargingFlyerPost = new Vector3(-17f, 6f, 0f);

        /// <summary>
        /// The enemy assets the spawners name: the ground enemy's hit burns the player and stuns it
        /// a moment, the flying one's slows it, the keep-away one holds its distance, the mini
        /// boss's hit leaves the player one life, the one on a platform lowers its maximum life, the
        /// charging flyer's dive stuns it as the ground enemy's does.
        /// </summary>
        public static void RegisterEnemies()
        {
            PlayerStunOnHit stun = ScriptableObject.CreateInstance<PlayerStunOnHit>();
            stun.lockTimer = 0.3f;
            stun.onEffectiveHit = new GameAction[0];
            Status_ModifyHealth_Action burn = ScriptableObject.CreateInstance<Status_ModifyHealth_Action>();
            burn.healthValueHandle.defaultValue = -BurnDamage;
            Statu_GameActionOverTimeData burning = Status<Statu_GameActionOverTimeData>(2f);
            burning.onTickActions = new GameAction[] { burn };
            SlowStatuData slow = Status<SlowStatuData>(2f);
            slow.speedModifier = SlowRatio;
            slow.useSpeedMultiplierInstead = true;
            EnemyPrefab.Register(GroundEnemy, EnemyDamage, EnemyLife, false, false, Give(burning), stun);
            EnemyPrefab.Register(FlyingEnemy, EnemyDamage / 2f, EnemyLife, true, false, Give(slow));
            EnemyPrefab.Register(KeepAwayEnemy, EnemyDamage, EnemyLife, false, true);
            EnemyPrefab.Register(PlatformEnemy, EnemyDamage, EnemyLife, false, false, ScriptableObject.CreateInstance<PermanentDamageGameAction>());
            ((GameObject)ResourceLoader.Load(new MagicAsset(PlatformEnemy))).AddComponent<AddPermanentDamageBehaviour>().permanentDamageHandle.defaultValue = PermanentDamage;
            EnemyPrefab.RegisterCharger(ChargingFlyer, EnemyDamage, EnemyLife, stun);
            EnemyPrefab.Register(MiniBoss, EnemyDamage * 2f, EnemyLife * 4f, false, false, ScriptableObject.CreateInstance<LeaveOneHPToPlayer>());
            ((GameObject)ResourceLoader.Load(new MagicAsset(MiniBoss))).GetComponent<MagicCustomController>().controllerTags.AddRange(new[] { "MiniBoss", RunAchievements.Thanager });
            // The mini boss's attack lasts a quarter second longer than its clip.
            Attack.AttackData bossAttack = EnemyPrefab.AttackData(MiniBoss);
            bossAttack.allPossibleSubBehaviorData = bossAttack.allPossibleSubBehaviorData.Append(ScriptableObject.CreateInstance<AtkDurationAttackData>()).ToArray();
            // The keep-away enemy drops a bag of money where it dies.
            SpawnCollectibleAction bag = ScriptableObject.CreateInstance<SpawnCollectibleAction>();
            bag.collectibleToSpawn = new MagicAsset(EconomyScene.SoulBagKey);
            bag.spawnBehaviour = SpawnCollectibleAction.EBehaviour.WORLD_DROP;
            ((GameObject)ResourceLoader.Load(new MagicAsset(KeepAwayEnemy))).GetComponent<SimpleDeathManager>().onDeathActions.Add(bag);
            // The fight rooms' enemies may drop the run's rewards on death, as the shop room's do.
            foreach (string key in new[] { GroundEnemy, FlyingEnemy })
            {
                ((GameObject)ResourceLoader.Load(new MagicAsset(key))).GetComponent<SimpleDeathManager>().onDeathActions.Add(ScriptableObject.CreateInstance<TryToLootRewardAction>());
            }
        }

        private static T Status<T>(float duration) where T : Statu_GameActionOverTimeData
        {
            T status = ScriptableObject.CreateInstance<T>();
            status.name = typeof(T).Name;
            status.durationHandle.defaultValue = duration;
            status.tickInterval = 0.5f;
            status.onTickActions = new GameAction[0];
            return status;
        }

        public static AddStatuGameAction Give(GenericStatusData status)
        {
            AddStatuGameAction give = ScriptableObject.CreateInstance<AddStatuGameAction>();
            give.effect = new[] { status };
            return give;
        }

        /// <summary>
        /// A ground enemy to the left of where the player comes in, another on the one-way platform
        /// above it, which sees the player only once it comes further left, and a charging flyer at
        /// the far left.
        /// </summary>
        public static void BuildFightRoom()
        {
            Transform room = Room(RunData.FightRooms[0]);
            Spawner(room, GroundEnemy, new Vector3(-8f, 0f, 0f));
            Spawner(room, PlatformEnemy, new Vector3(PlatformEnemyX, 3.5f, 0f));
            Spawner(room, ChargingFlyer, ChargingFlyerPost);
            // A weapon chest on the way to the elevator.
            In(room, EconomyMore.WeaponChest(new Vector3(WeaponChestX, 0f, 0f), ProgressionData.Spells[2], BreakableLife));
        }

        /// <summary>A ground enemy, a flying one above it, a charging flyer at the far left, and a fight zone past the elevator.</summary>
        public static void BuildFightRoomB()
        {
            Transform room = Room(RunData.FightRooms[1]);
            Spawner(room, GroundEnemy, new Vector3(-8f, 0f, 0f));
            Spawner(room, ChargingFlyer, ChargingFlyerPost);
            Spawner(room, FlyingEnemy, new Vector3(-14f, 5f, 0f));
            In(room, FightZone.Build(new Vector3(17f, 0f, 0f), EnemyDamage, 0.5f, 1f, 2f, "Player"));
        }

        /// <summary>
        /// Right of where the player comes in: a lever, the barrier it removes and the door it unlocks, past the elevator
        /// spikes under a platform that flips on each jump, and a timed door; to its left a zip
        /// line up to the ceiling, a hook point a jump reaches, a trap that strikes a dash, a timed one-way platform and a shortcut statue.
        /// </summary>
        public static void BuildTrapRoom()
        {
            Transform room = Room(RunData.TrapRoom);
            In(room, WorldElements.Lever(new Vector3(LeverX, 0f, 0f), 1));
            In(room, WorldElements.KeyDoor(new Vector3(KeyDoorX, 0f, 0f), 1));
            In(room, WorldElementsDoors.Barrier(new Vector3(BarrierX, 0f, 0f), 1));
            In(room, WorldElementsMore.Spikes(new Vector3(15f, 0f, 0f), EnemyDamage, 2f, 0.5f));
            In(room, WorldMore.JumpPlatform(new Vector3(16f, 2.5f, 0f), true));
            In(room, WorldElements.TimedDoor(new Vector3(19f, 1f, 0f), 1f, 2f, true));
            In(room, WorldElements.ZipLine(new Vector3(ZipLineX, 0f, 0f), new Vector3(ZipLineX, 9f, 0f)));
            In(room, WorldElements.HookPoint(new Vector3(HookPointX, 3.5f, 0f)));
            In(room, WorldMore.DashTrap(new Vector3(-10f, 0f, 0f), EnemyDamage));
            In(room, WorldElementsMore.TimedPlatform(new Vector3(TimedPlatformX, 1f, 0f), 3f, 1f));
            In(room, WorldElementsMore.Shortcut("Traps", new Vector3(-19f, 0f, 0f)));
            // Past the spikes, a spot drawing a bag of money or a good soul by the room's seed,
            // and one giving what the floor's category calls for.
            RandomSpawner loot = LootSpot<RandomSpawner>(room, new Vector3(LootSpotX, 0f, 0f));
            loot.randomList = ScriptableObject.CreateInstance<RandomList>();
            loot.randomList.allAssets.allAssets.Add(new AssetAndWeight { asset = new MagicAsset(EconomyScene.SoulBagKey) });
            loot.randomList.allAssets.allAssets.Add(new AssetAndWeight { asset = new MagicAsset(EconomyScene.GoodSoulKey) });
            loot.gameObject.SetActive(true);
            ChunkCategoryGPESpawner byCategory = LootSpot<ChunkCategoryGPESpawner>(room, new Vector3(LootSpotX, 0f, 0f));
            byCategory.data = ScriptableObject.CreateInstance<ChunkCategoryGPESpawnerData>();
            RandomList soul = ScriptableObject.CreateInstance<RandomList>();
            soul.allAssets.allAssets.Add(new AssetAndWeight { asset = new MagicAsset(EconomyScene.GoodSoulKey) });
            byCategory.data.gpeForCategory.Add(new ChunkCategoryGPESpawnerData.CategoryInfo { category = "Traps", possibleGPE = soul });
            byCategory.gameObject.SetActive(true);
        }

        private static T LootSpot<T>(Transform room, Vector3 position) where T : BasicObjectSpawner
        {
            GameObject spot = new GameObject(typeof(T).Name);
            spot.SetActive(false);
            spot.transform.SetParent(room, false);
            spot.transform.position = position;
            spot.AddComponent<MagicCustomController>();
            return spot.AddComponent<T>();
        }

        /// <summary>
        /// The door to the secret room, then a breakable and a bumper left of where the player comes
        /// in; a pair of fast doors and a pair of elevator doors that each
        /// take the player from one end of the room to the other, a shortcut statue on the way to the elevator
        /// and a keep-away enemy past it, at the far left a trap that wakes as the player comes near; the double jump is locked in this room.
        /// </summary>
        public static void BuildForgeRoom()
        {
            Transform room = Room(RunData.ForgeRoom);
            In(room, WorldMore.Breakable(new Vector3(BreakableX, 0f, 0f), BreakableLife));
            In(room, WorldMore.Bumper(new Vector3(-9f, 0f, 0f), 15f));
            In(room, WorldMore.ElevatorDoor("Forge", new Vector3(-13f, 0f, 0f)));
            In(room, WorldElementsMore.FastDoor(1, new Vector3(-16f, 0f, 0f)));
            In(room, WorldMore.ElevatorDoor("Secret", new Vector3(-3f, 0f, 0f)));
            In(room, WorldElementsMore.FastDoor(1, new Vector3(6f, 0f, 0f)));
            In(room, WorldElementsMore.Shortcut("Forge", new Vector3(9f, 0f, 0f)));
            Spawner(room, KeepAwayEnemy, new Vector3(18f, 0f, 0f));
            In(room, WorldMore.ElevatorDoor("Forge", new Vector3(16f, 0f, 0f)));
            In(room, WorldElementsDoors.WakingTrap(new Vector3(WakingTrapX, 0f, 0f), EnemyDamage, BreakableLife));
            GameObject rules = new GameObject("AbilityRules");
            rules.AddComponent<UnrulyGlobalAbilitySet>().lockedAbilities.Add(UnrulyAbilitySet.DoubleJump);
            rules.transform.SetParent(room, false);
        }

        /// <summary>
        /// The forge level's secret room, above the forge room (its slot is the layout's second):
        /// the other end of the forge room's door, where the player discovers the room, right of it a
        /// station selling anima for gold, a prop kept whole until the player enters; to its
        /// left an info point, a door that a dash breaks, a flower that explodes once hit, a door
        /// opened by Interact and a wall that falls when hit; a lamp and a tuft of grass.
        /// </summary>
        public static void BuildForgeSecretRoom()
        {
            GameObject room = new GameObject(RunData.ForgeSecretRoom);
            RoomData data = room.AddComponent<RoomData>();
            data.area = new Rect(-10f, SecretRoomY - 2f, 20f, 10f);
            data.runtimeIndexInGraph = 1;
            TestRoom.Solid("Floor", room.transform, new Vector2(0f, SecretRoomY - 1f), new Vector2(20f, 2f));
            In(room.transform, WorldMore.ElevatorDoor("Secret", new Vector3(6f, SecretRoomY, 0f)));
            In(room.transform, WorldMore.SecretRoomProp(new Vector3(SecretPropX, SecretRoomY, 0f), BreakableLife));
            In(room.transform, WorldElementsDoors.SecretPassage(new Vector3(6f, SecretRoomY, 0f)));
            In(room.transform, WorldElementsDoors.AnimaStation(new Vector3(AnimaStationX, SecretRoomY, 0f), AnimaStationPrice));
            In(room.transform, WorldElementsDoors.InfoPoint(new Vector3(0f, SecretRoomY, 0f), "GPE/SecretInfo", "A room no map shows"));
            In(room.transform, WorldElementsDoors.DashableDoor(new Vector3(SecretDoorX, SecretRoomY, 0f), BreakableLife));
            In(room.transform, WorldElementsDoors.Flower(new Vector3(FlowerX, SecretRoomY, 0f), EnemyDamage));
            In(room.transform, WorldElementsDoors.InteractiveDoor(new Vector3(-7f, SecretRoomY, 0f)));
            In(room.transform, WorldElementsDoors.FallingWall(new Vector3(-9f, SecretRoomY, 0f), BreakableLife * 10f));
            In(room.transform, WorldVisuals.Lamp(new Vector3(0f, SecretRoomY + 4f, 0f), 0.5f));
            In(room.transform, WorldVisuals.Grass(new Vector3(-4f, SecretRoomY, 0f), 3));
        }

        /// <summary>
        /// The mini boss at its post left of where the player comes in, a frost trap on its way that
        /// the player sets off and that freezes the enemies in it, an enemy that walls crush at the
        /// far left, a trap that shoots at the player past the elevator, and the camera zone:
        /// once the room's right part has been clear of enemies for a second, the camera is drawn
        /// toward the mini boss's post.
        /// </summary>
        public static void BuildMiniBossRoom()
        {
            Transform room = Room(RunData.MiniBossRoom);
            Spawner(room, MiniBoss, new Vector3(MiniBossX, 0f, 0f));
            In(room, WorldElementsMore.ShootTrap(new Vector3(17f, 0f, 0f), EnemyDamage, 1f));
            In(room, WorldElementsMore.CrushableEnemy(new Vector3(-19f, 0f, 0f), 50f));
            FreezeStatuData freeze = Status<FreezeStatuData>(1f);
            In(room, FightZone.Build(new Vector3(FrostTrapX, 0f, 0f), 1f, 0.5f, 1f, 2f, "Enemy", Give(freeze)));
            In(room, WorldCamera.Zone(new Vector3(10f, 3f, 0f), new Vector2(20f, 6f), WorldCamera.BossInfluence(new Vector3(MiniBossX, 0f, 0f), 1f)));
            // Past the elevator, one of two props stands, drawn by the floor's seed.
            GameObject props = new GameObject("Alternatives");
            props.transform.SetParent(room, false);
            WorldMore.Breakable(new Vector3(14f, 0f, 0f), BreakableLife).transform.SetParent(props.transform, true);
            WorldMore.Breakable(new Vector3(15f, 0f, 0f), BreakableLife).transform.SetParent(props.transform, true);
            props.AddComponent<EnableRandomChild>();
        }

        private static void In(Transform room, Component element)
        {
            element.transform.SetParent(room, true);
        }

        private static Transform Room(string name)
        {
            Transform room = RunFlow.BuildRoom(name);
            RunFlowElevator.Build(room, new Vector3(12f, 0f, 0f));
            return room;
        }

        private static void Spawner(Transform room, string key, Vector3 position)
        {
            GameObject spawner = new GameObject(key + "Spawner");
            spawner.SetActive(false);
            spawner.transform.SetParent(room, false);
            spawner.transform.position = position;
            spawner.AddComponent<MagicCustomController>();
            // The money manager hands a room's money to its spawners, by the room they stand in.
            spawner.AddComponent<RoomChangeDetector>();
            ObjectSpawnOnStart spawn = spawner.AddComponent<ObjectSpawnOnStart>();
            spawn.toSpawnOnStart = new List<MagicAsset> { new MagicAsset(key) };
            // The category whose enemies the loot and reward data let drop money and rewards.
            spawn.category = EconomyRoom.EnemyCategory;
            spawner.SetActive(true);
        }
    }
}
