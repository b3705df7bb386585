using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.RoomEditor;
using Magic.UI;
using Magic.Visual;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level room's doors and hit-reactive elements as its scene holds them: a barrier that a
    /// lever's event removes, a door opened by Interact, a door that a dash breaks with its label
    /// shown near it, a wall that falls away from its hitter, a flower that explodes once hit, an
    /// info point that shows its panel on Interact, a paid station, a trap that wakes and strikes,
    /// a secret room's way in, and the artefact safe.
    /// </summary>
    public static class WorldElementsDoors
    {
        public const string ExplosionKey = "GPE/FlowerExplosion";
        public const string ArtefactKey = "GPE/Artefact";

        /// <summary>A barrier whose bars, in the way, go when the lever numbered leverNumber is pressed.</summary>
        public static BarrierBehaviour Barrier(Vector3 position, int leverNumber)
        {
            GameObject root = WorldMore.Controller("Barrier", position, "GPE");
            BarrierBehaviour barrier = root.AddComponent<BarrierBehaviour>();
            barrier.eventToListen = new System.Collections.Generic.List<string> { nameof(ActivateLeverGameRunEvent) };
            ActivateLeverGameRunEventFilter filter = ScriptableObject.CreateInstance<ActivateLeverGameRunEventFilter>();
            filter.leverNumber = leverNumber;
            barrier.filter = filter;
            barrier.toDoOnDeactivate = new GameAction[0];
            barrier.toDeactivate = WorldMore.Child("Bars", root);
            barrier.col = Solid(barrier.toDeactivate, new Vector2(0.5f, 3f));
            root.SetActive(true);
            return barrier;
        }

        /// <summary>A door that swings open, away from the player, when the player interacts at it.</summary>
        public static PlayerInteractiveDoorBehavior InteractiveDoor(Vector3 position)
        {
            GameObject root = WorldElements.Interactable("InteractiveDoor", position).transform.parent.gameObject;
            root.SetActive(false);
            PlayerInteractiveDoorBehavior door = root.AddComponent<PlayerInteractiveDoorBehavior>();
            door.doorCollider = Solid(WorldMore.Child("Leaf", root), new Vector2(0.5f, 3f));
            door.animator = root.AddComponent<Animator>();
            root.SetActive(true);
            return door;
        }

        /// <summary>
        /// A door of the given life that a dash into it breaks (a hit of 100 through the player's
        /// fight), and its label over it, shown while the player is near.
        /// </summary>
        public static DashableDestroyableDoorBehavior DashableDoor(Vector3 position, float life)
        {
            GameObject root = WorldMore.Hittable("DashableDoor", position, life);
            root.GetComponent<MagicCustomController>().controllerType = "Door";
            root.GetComponent<BoxCollider2D>().isTrigger = true;
            DashableDestroyableDoorBehavior door = root.AddComponent<DashableDestroyableDoorBehavior>();
            door.doorCollider = Solid(WorldMore.Child("Leaf", root), new Vector2(0.5f, 3f));
            door.destroyableVisual = root.AddComponent<DestroyableVisual>();
            door.colEnumerator = Near(WorldMore.Child("DashZone", root), new Vector2(1.5f, 3f));

            GameObject canvas = FirstScene.UI("DoorInfoCanvas", root.transform, typeof(Canvas));
            WorldVisuals.KeptAtHeight(canvas, position.y + 3.5f);
            DoorInfoUI label = FirstScene.Module<DoorInfoUI>("DoorInfo", canvas.transform);
            label.moduleName = "DoorInfo";
            label.weaponDoor = door;
            label.typeInfoImage = FirstScene.UI("TypeImage", label.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            DisplayUIModuleOnCollide show = root.AddComponent<DisplayUIModuleOnCollide>();
            show.enumerator = Near(WorldMore.Child("LabelZone", root), new Vector2(6f, 3f));
            show.uiModule = label;
            root.SetActive(true);
            return door;
        }

        /// <summary>A wall of the given life that falls away from its hitter (turned round to fall left), then disappears.</summary>
        public static InteractWallBehaviour FallingWall(Vector3 position, float life)
        {
            GameObject root = WorldMore.Hittable("FallingWall", position, life);
            root.GetComponent<BoxCollider2D>().isTrigger = true;
            InteractWallBehaviour wall = root.AddComponent<InteractWallBehaviour>();
            wall.anim = root.GetComponent<CheapControllerAnimation>().animator;
            wall.physCol = Solid(WorldMore.Child("Wall", wall.anim.gameObject), new Vector2(0.5f, 3f));
            wall.timeBeforeDissapear = 0.5f;
            // One fall clip: falling left, its end turns the wall round.
            UIStateAnimation fallLeft = wall.anim.gameObject.AddComponent<UIStateAnimation>();
            fallLeft.animator = wall.anim;
            fallLeft.parameter = fallLeft.state = "FallLeft";
            fallLeft.length = 0.3f;
            fallLeft.endEvent = nameof(AnimEvent.FlipCharacter);
            wall.anim.gameObject.AddComponent<AnimEvent>();
            // The disappear clip turns the wall off, its solid part with it.
            UIStateAnimation disappear = wall.anim.gameObject.AddComponent<UIStateAnimation>();
            disappear.animator = wall.anim;
            disappear.parameter = disappear.state = "Dissapear";
            disappear.hidesAtEnd = true;
            root.SetActive(true);
            return wall;
        }

        /// <summary>
        /// A bud that turns to a flower; hit, the flower explodes after a moment (an explosion that
        /// strikes the player near it, with its flash), then buds again for its cooldown.
        /// </summary>
        public static TriggerExploderBehaviour Flower(Vector3 position, float damage)
        {
            if (ResourceLoader.Load(new MagicAsset(ExplosionKey)) == null)
            {
                // Its cooldown counts down only while it is shown, so it ends within the second
                // that each explosion is shown, ready for the next.
                GameObject explosion = FightZone.Build(Vector3.zero, damage, 0f, 0.3f, 0.5f, "Player").gameObject;
                WorldVisuals.Flash(explosion, 0.5f);
                WorldVisuals.Trail(explosion, 2);
                ContractsScene.Prefab(ExplosionKey, explosion);
            }
            GameObject root = WorldMore.Controller("Flower", position, "GPE");
            TriggerExploderBehaviour flower = root.AddComponent<TriggerExploderBehaviour>();
            flower.spriteRenderer = root.AddComponent<SpriteRenderer>();
            flower.bud = new Sprite { name = "Bud" };
            flower.flower = new Sprite { name = "Flower" };
            GameObject hitBox = WorldMore.Child("HitBox", root);
            BoxCollider2D box = hitBox.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 1f);
            box.offset = new Vector2(0f, 0.5f);
            flower.receive = hitBox.AddComponent<DamageReceiver>();
            SpawnFxAction explode = ScriptableObject.CreateInstance<SpawnFxAction>();
            explode.fxToSpawn = new MagicAsset(ExplosionKey);
            explode.lifeTime = 1f;
            flower.data = ScriptableObject.CreateInstance<TriggerExploderData>();
            flower.data.onExplode = new System.Collections.Generic.List<GameAction> { explode };
            flower.data.cooldownTime = 3f;
            flower.data.timeBeforeExplodeAfterHit = 0.5f;
            root.SetActive(true);
            return flower;
        }

        /// <summary>An info point: interacting at it shows its tutorial window, which pauses the game until Validate closes it.</summary>
        public static SimpleGPE InfoPoint(Vector3 position, string term, string text)
        {
            InputListener listener = WorldElements.Interactable("InfoPoint", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            SimpleGPE info = root.AddComponent<SimpleGPE>();
            info.inputListener = listener;
            info.isCloseCollider = Near(root, new Vector2(4f, 3f));
            info.onNearUI = FirstScene.Module<UITutorialWindow>("InfoPanel", FirstScene.UI("InfoCanvas", root.transform, typeof(Canvas)).transform);
            info.onNearUI.gameObject.AddComponent<I2.Loc.Localize>().Term = ContractsData.Term(term, text);
            FirstScene.Text("InfoText", info.onNearUI.transform).text = text;
            root.SetActive(true);
            return info;
        }

        /// <summary>
        /// A station that sells one anima charge: near it its title and price show; Interact, while
        /// the player holds the price in gold, pays it and gives the charge, once.
        /// </summary>
        public static BasicInteractionGPE AnimaStation(Vector3 position, int price)
        {
            InputListener listener = WorldElements.Interactable("AnimaStation", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            BasicInteractionGPE station = root.AddComponent<BasicInteractionGPE>();
            station.inputListener = listener;
            // Its prompt shows the Interact glyph of the device in use.
            DAChangeImgDependingOnDevice glyph = listener.inputIcon.AddComponent<DAChangeImgDependingOnDevice>();
            glyph.daActionNeeded = RewiredActions.Interact;
            glyph.image = listener.inputIcon.AddComponent<UnityEngine.UI.Image>();
            glyph.keyboardGlyph = new Sprite { name = "KeyE" };
            glyph.gamepadGlyph = new Sprite { name = "ButtonWest" };
            station.ui = DeathAndBoss.Filled(FirstScene.Module<PickablePriceUI>("StationPrice", FirstScene.UI("StationCanvas", root.transform, typeof(Canvas)).transform));
            station.data = ScriptableObject.CreateInstance<BasicInteractionGPEData>();
            station.data.uiTitleTerm = ContractsData.Term("GPE/AnimaStation", "Anima for gold");
            CollectibleCheck gold = new CollectibleCheck { collectibleType = CollectibleType.GOLD };
            gold.collectibleCountCheck.checkType = FloatValueCheck.ECheckType.SUPERIOR;
            gold.collectibleCountCheck.wantedCount = price;
            station.data.interactionConditions.Add(gold);
            ChangeCollectibleAction pay = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
            pay.collectibleType = CollectibleType.GOLD;
            pay.changeType = ChangeCollectibleAction.ChangeType.Remove;
            pay.value = price;
            AddAnimaAction anima = ScriptableObject.CreateInstance<AddAnimaAction>();
            anima.animaAmount = 1;
            anima.chanceToLoot = 100f;
            station.data.onInteractActions.Add(pay);
            station.data.onInteractActions.Add(anima);
            root.SetActive(true);
            return station;
        }

        /// <summary>
        /// A trap that wakes when the player comes near (then it can be hit), prepares and strikes the
        /// box above it each cooldown while the player is in its range, and goes back to sleep once the
        /// player is far; killed, it comes back after a while.
        /// </summary>
        public static DestructibleDamageTrigger WakingTrap(Vector3 position, float damage, float life)
        {
            GameObject root = WorldMore.Controller("WakingTrap", position, "GPE");
            GenericHealthManagerData lifeData = ScriptableObject.CreateInstance<GenericHealthManagerData>();
            lifeData.maxLifeHandle.defaultValue = life;
            root.AddComponent<ClassicHealthManager>().allData.SetDefaultData(lifeData);
            root.AddComponent<DeathManager>();
            DestructibleDamageTrigger trap = root.AddComponent<DestructibleDamageTrigger>();
            trap.myCol = Solid(root, new Vector2(5f, 3f));
            trap.myCol.isTrigger = true;
            trap.receiveCollider = WorldMore.Child("HitBox", root);
            Solid(trap.receiveCollider, new Vector2(1f, 1f)).isTrigger = true;
            trap.receiveCollider.AddComponent<DamageReceiver>();
            trap.receiveCollider.SetActive(false);
            trap.fightComponent = WorldMore.Striker(root, damage);
            trap.colliderGO = trap.fightComponent.fightCol.atkCols[0].gameObject;
            trap.spriteRenderer = WorldMore.Child("Renderer", root);
            Animator animator = trap.spriteRenderer.AddComponent<Animator>();
            trap.controllerAnim = root.AddComponent<CheapControllerAnimation>();
            trap.controllerAnim.animator = animator;
            UIStateAnimation attack = trap.spriteRenderer.AddComponent<UIStateAnimation>();
            attack.animator = animator;
            attack.parameter = attack.state = "Attack";
            attack.length = 0.5f;
            attack.endEvent = nameof(DestructibleDamageTriggerAnimEventHandler.EndOfAttack);
            trap.spriteRenderer.AddComponent<DestructibleDamageTriggerAnimEventHandler>().destructibleDamage = trap;
            trap.AwakenIdleCip = new AnimationClip { name = "AwakenIdle", length = 0.5f };
            Solid(WorldMore.Child("AwakenZone", root), new Vector2(4f, 3f)).isTrigger = true;
            trap.transform.Find("AwakenZone").gameObject.AddComponent<DestructibleDamageAwaken>().destructibleDamage = trap;
            Solid(WorldMore.Child("OutRange", root), new Vector2(10f, 4f)).isTrigger = true;
            trap.transform.Find("OutRange").gameObject.AddComponent<DestructibleDamageOutRange>().destructibleDamage = trap;
            trap.data = ScriptableObject.CreateInstance<DestructibleDamageTriggerData>();
            trap.data.attackCooldown = 2f;
            trap.data.preparationAnimationTimer = 0.5f;
            trap.data.respawnTime = 3f;
            root.SetActive(true);
            return trap;
        }

        /// <summary>
        /// The artefact safe, there once the time boss is beaten: each Interact pays it one good soul;
        /// paid, it opens and its opening clip's end throws out an artefact, which taken counts one more.
        /// </summary>
        public static ArtefactSafeBehaviour ArtefactSafe(Vector3 position, int goodSouls)
        {
            if (ResourceLoader.Load(new MagicAsset(ArtefactKey)) == null)
            {
                EconomyScene.Pickable(ArtefactKey, 0, CollectibleType.GOLD, ScriptableObject.CreateInstance<GiveArtefactGameAction>());
            }
            InputListener listener = WorldElements.Interactable("ArtefactSafe", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            ArtefactSafeBehaviour safe = root.AddComponent<ArtefactSafeBehaviour>();
            safe.safeType = ArtefactSafeBehaviour.SafeType.Money;
            safe.neededPrismiumAmount = goodSouls;
            safe.itemToSpawn = new MagicAsset(ArtefactKey);
            safe.spawnPos = WorldMore.Child("SpawnPos", root).transform;
            safe.spawnPos.localPosition = new Vector3(0f, 1f, 0f);
            safe.ejectionData = new EjectionData();
            safe.inputListener = listener;
            GameObject visual = WorldMore.Child("Visual", root);
            safe.controllerAnimation = root.AddComponent<CheapControllerAnimation>();
            safe.controllerAnimation.animator = visual.AddComponent<Animator>();
            UIStateAnimation open = visual.AddComponent<UIStateAnimation>();
            open.animator = safe.controllerAnimation.animator;
            open.parameter = open.state = "OpenMoney";
            open.length = 0.5f;
            open.endEvent = nameof(ArtefactSafeTimingHelper.SpawnArtefact);
            visual.AddComponent<ArtefactSafeTimingHelper>().safeBehaviour = safe;
            safe.animaOrnaments = WorldMore.Child("AnimaOrnaments", root);
            safe.bossOrnaments = WorldMore.Child("BossOrnaments", root);
            safe.moneyOrnaments = WorldMore.Child("MoneyOrnaments", root);
            safe.infoWindowAnim = WorldMore.Child("InfoWindow", root).AddComponent<Animator>();
            safe.actionsOnSuccessfulInputPress = new GameAction[0];
            safe.actionsOnOpen = new GameAction[0];
            safe.actionsOnCannotOpen = new GameAction[0];
            safe.OnSuccesfulInputFirstSlot = safe.OnSuccesfulInputSecondSlot = safe.OnSuccesfulInputThirdSlot = new GameAction[0];
            root.SetActive(true);
            return safe;
        }

        /// <summary>A secret room's way in: the first time the player walks into it, the room is discovered and the run told.</summary>
        public static SecretDoor SecretPassage(Vector3 position)
        {
            GameObject root = WorldMore.Controller("SecretDoor", position, "GPE");
            SecretDoor door = root.AddComponent<SecretDoor>();
            BoxCollider2D doorway = Solid(root, new Vector2(2f, 3f));
            doorway.isTrigger = true;
            door.doorway = doorway;
            door.onPlayerDiscoverRoom.Add(RunAchievements.Send<DiscoverSecretRoomGameRunEventCreator>());
            root.SetActive(true);
            return door;
        }

        private static BoxCollider2D Solid(GameObject part, Vector2 size)
        {
            BoxCollider2D box = part.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = new Vector2(0f, size.y / 2f);
            return box;
        }

        /// <summary>A zone of the given size around the object that counts the players in it.</summary>
        private static CollidingEnumerator Near(GameObject holder, Vector2 size)
        {
            BoxCollider2D zone = holder.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = size;
            zone.offset = new Vector2(0f, size.y / 2f);
            CollidingEnumerator enumerator = holder.AddComponent<CollidingEnumerator>();
            enumerator.zone = zone;
            enumerator.controllerTypes.Add("Player");
            return enumerator;
        }
    }
}
