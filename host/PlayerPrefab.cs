using System.Collections.Generic;
using System.Linq;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.StateMachine;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The player's prefab as the game's player asset holds it: the character controller with its
    /// input, movement, gravity, ground and wall checks, jump, dash, stun, zip line and wall-stick
    /// handlers, the state machine with the player's states, animation, fight component with a
    /// weapon and stun damage, health, statuses, mana, shortcuts and the temporary items carried; and the data assets these read
    /// (plain values).
    /// </summary>
    public static class PlayerPrefab
    {
        /// <summary>The address of the player asset that the spawners' MagicAsset names.</summary>
        public const string AssetKey = "Player";

        /// <summary>The flag category of the normal (scythe) weapons.</summary>
        public const string WeaponCategory = "NormalAttack";

        /// <summary>The flag category of the additional weapons (spells), held in two slots and a trash slot.</summary>
        public const string SpellCategory = "SpecialAttack";

        /// <summary>The animator states of the scythe's two combo attacks, of the spell's cast, of the scythe's charged attack and of its rest attack, their damage and length.</summary>
        public static readonly string[] AttackStates = { "Scythe_Attack1", "Scythe_Attack2", "Spell_Cast", "Scythe_Charged", "Scythe_Rest" };
        public static readonly float[] AttackDamages = { 10f, 15f, 20f, 30f, 40f };
        public const float AttackLength = 0.4f;

        /// <summary>The mana a spell cast costs, of the player's 100.</summary>
        public const float SpellManaCost = 40f;

        /// <summary>How far the right stick, pushed all the way, moves the camera from the player.</summary>
        public const float CameraOffset = 3f;

        /// <summary>The fall, from the highest point, past which the landing hurts.</summary>
        public const float FallHeight = 7f;

        /// <summary>The zone a spell's cast leaves around the player: how long it lasts, what it adds to the move speed of the enemies in it.</summary>
        public const float SlowZoneDuration = 3f;
        public const float SlowZoneModifier = -0.5f;

        /// <summary>Builds the player prefab (inactive, as a prefab asset is) and registers it under AssetKey.</summary>
        public static GameObject Register()
        {
            GameObject prefab = Make();
            Addressables.Register(AssetKey, prefab);
            return prefab;
        }

        /// <summary>
        /// The first scene's part for the player: the player asset registered, the managers its
        /// behaviours look up (special rules, the camera's fight zoom, the input prompts' display
        /// mode) and the cheat manager.
        /// </summary>
        public static void AddManagers(GameObject managers)
        {
            if (ResourceLoader.Load(Asset()) == null)
            {
                Object.DontDestroyOnLoad(Register());
            }
            managers.AddComponent<SpecialRules>();
            managers.AddComponent<FightZoom>();
            managers.AddComponent<Magic.UI.InputVisual>();
            // The input prompt that an interaction point takes from the pool while a player is near.
            GameObject prompt = FirstScene.UI(nameof(DAInputListenerUI), null);
            prompt.SetActive(false);
            prompt.AddComponent<DAInputListenerUI>();
            Object.DontDestroyOnLoad(prompt);
            Addressables.Register(prompt.name, prompt);
            UIObjectsList.List.inputListenerUI = new MagicAsset(prompt.name);
            CheatConsole.Build(managers.transform);
        }

        /// <summary>The spawner's reference to the player asset.</summary>
        public static MagicAsset Asset()
        {
            return new MagicAsset(AssetKey);
        }

        private static GameObject Make()
        {
            GameObject root = new GameObject("Player");
            root.SetActive(false);
            root.tag = "Player";
            GameObject colliders = new GameObject("Colliders");
            // The body's collider is the player's too, as the zones that check its tag read it.
            colliders.tag = "Player";
            colliders.transform.SetParent(root.transform, false);
            BoxCollider2D body = colliders.AddComponent<BoxCollider2D>();
            body.size = new Vector2(0.8f, 1.8f);
            body.offset = new Vector2(0f, 0.9f);

            MagicCustomController controller = root.AddComponent<MagicCustomController>();
            controller.controllerType = "Player";
            controller.allCollidersHandler = colliders;

            // Order of the fixed step: states ask for a velocity, gravity pulls, the movement
            // moves, then the checks read where the body stands.
            StateMachine machine = root.AddComponent<StateMachine>();
            root.AddComponent<DAInputHandler>().allData.SetDefaultData(Data<DAInputMappingData>());
            // The jump presses wait in the first buffer, the dash presses in the dash's own (added
            // below); the attack presses in the fight's own.
            root.AddComponent<InputBuffer>();
            root.AddComponent<DeathApprenticeInputBuffer>();
            root.AddComponent<PatternDetector>();
            root.AddComponent<GenericGravityHandler>();
            GroundControllerMovementClassic movement = root.AddComponent<GroundControllerMovementClassic>();
            movement.allData.SetDefaultData(Data<ControllerMovementData>());
            movement.allGroundData.SetDefaultData(Data<GroundControllerMovementClassicData>());
            GroundCheck groundCheck = root.AddComponent<GroundCheck>();
            root.AddComponent<WallCheckController>();
            root.AddComponent<UturnHandler>().allData.SetDefaultData(Data<UturnHandlerData>());
            root.AddComponent<DAJumpHandler>();
            ClassicDashHandler dash = root.AddComponent<ClassicDashHandler>();
            dash.allData.SetDefaultData(Data<DashHandlerData>());
            dash.inputBuffer = root.AddComponent<InputBuffer>();
            root.AddComponent<SkillsManager>();
            root.AddComponent<FallFromOneWayHandler>().data = Data<FallFromOneWayHandlerData>();
            root.AddComponent<StickOnWallHandler>();
            root.AddComponent<ClassicZiplineHandler>().ziplineData = Zipline();
            root.AddComponent<HookManager>();
            root.AddComponent<DAStunHandler>().allData.SetDefaultData(Data<StunHandlerData>());
            // The player's life can be given back whole (God mode) and read by the quests' life checks.
            root.AddComponent<GenericControllerHealthManager>().allData.SetDefaultData(Data<GenericHealthManagerData>());
            root.AddComponent<DeathManager>();
            root.AddComponent<EjectionManager>();
            root.AddComponent<DamageReceiver>();
            root.AddComponent<TemporaryItemHolder>();
            root.AddComponent<StatusBehavior>();
            root.AddComponent<AddStunBehavior>().stunDamage = 5f;
            root.AddComponent<RoomChangeDetector>();
            // Each time the player is enabled in a room, its gravity is turned back on.
            root.AddComponent<RoomLoadedCheck>();

            GameObject renderer = new GameObject("Renderer", typeof(Animator), typeof(SpriteRenderer));
            renderer.transform.SetParent(root.transform, false);
            PlayerControllerAnimation anim = root.AddComponent<PlayerControllerAnimation>();
            anim.rendererObjects.Add(renderer);
            anim.playerVFXFolder = new GameObject("VFX");
            anim.playerVFXFolder.transform.SetParent(root.transform, false);
            IdleWaiting(renderer, anim, root.GetComponent<UturnHandler>());
            WorldVisuals.Tether(root, anim, WorldVisuals.HandBone);

            root.AddComponent<ManaManager>().allData.SetDefaultData(Mana());
            // Two hits on enemies fill the rest gauge.
            RestingWeaponBehaviorData rest = Data<RestingWeaponBehaviorData>();
            rest.restValueToAddOnHit.defaultValue = 50f;
            rest.playerEngaged = new UpdatableGameActionGroup();
            rest.bookRestAvailable = new UpdatableGameActionGroup();
            rest.toDoOnEngagedPlayer = new GameAction[] { RunAchievements.Send<UseRestAttackGameRunEventCreator>() };
            root.AddComponent<RestingWeaponBehavior>().allData.SetDefaultData(rest);
            root.AddComponent<DACornerTriggerPatternHandler>();
            // Walking into an enemy pushes the two apart; a dash passes through.
            root.AddComponent<DAOverlapRepulsorBehaviour>();
            root.AddComponent<FallDamageBehaviour>().data = FallDamage();
            DashHelper(root.AddComponent<DashHelperHandler>());
            root.AddComponent<PlayerUIBehavior>();
            root.AddComponent<StatusFeedbackHandler>();
            AnimaManager anima = root.AddComponent<AnimaManager>();
            anima.data = EconomyPlayer.AnimaData();
            anima.data.allActionsOnAnimaSpawn = new GameAction[0];
            anima.data.allActionsOnRareAnimaSpawn = new GameAction[0];
            PlayerMeleeFightComponent fight = root.AddComponent<PlayerMeleeFightComponent>();
            // The forge's weapons, as the save database holds them.
            ProgressionData.WeaponFlags();
            UniqueFlag scythe = (UniqueFlag)ProgressionData.Scythes[0];
            PlayerMeleeFightData meleeData = Data<PlayerMeleeFightData>();
            meleeData.defaultNormalFlag = scythe;
            fight.playerMeleeData.SetDefaultData(meleeData);
            fight.normalAttackCategory = WeaponCategory;
            fight.specialAttackCategory = SpellCategory;
            fight.allData.SetDefaultData(Data<ComplexFightData>());
            fight.animContr = anim;
            ComboSetData normalCombos = Combos();
            fight.allNormalComboData.SetDefaultData(normalCombos);
            root.AddComponent<ComboHandler>().allData.SetDefaultData(normalCombos.groundCombo);
            ChargeFX(normalCombos.charge);
            ComboSetData spellCombos = SpellCombos();
            // An empty spell slot has no combo.
            fight.allAdditionalAtk.SetDefaultData(Data<ComboSetData>());
            fight.allAdditionalAtk.flagToDataCouples = ProgressionData.Spells.Select(spell => new PlayerMeleeFightComponent.ComboSetDataCouple { flag = spell, data = spellCombos }).ToArray();
            fight.allSpecialComboData.SetDefaultData(Data<ComboSetData>());
            fight.allManaComboData.SetDefaultData(Data<ComboSetData>());
            fight.allAttackSetGroups = Weapons();
            BuildFightCollider(root, fight, renderer.GetComponent<Animator>());
            ChargeFX(fight, anim.playerVFXFolder.transform);
            WeaponHolderData holder = Data<WeaponHolderData>();
            holder.defaultWeapon = scythe;
            root.AddComponent<WeaponHolder>().allData.SetDefaultData(holder);
            AttackBehaviours(root);

            WorldElementsMore.Shortcuts(root);
            // Last, so the saved run data it applies on enable finds the HUD linked and the fight
            // awake; the fight reads its ground check before then.
            PlayerDeathApprenticeControllableController player = root.AddComponent<PlayerDeathApprenticeControllableController>();
            player.DAallData.SetDefaultData(Data<PlayerDeathApprenticeControllableControllerData>());
            player.playerRenderer = renderer;
            player.groundCheck = groundCheck;
            machine.states = States();
            machine.defaultState = "NormalMovement";
            return root;
        }

        /// <summary>
        /// The dash helper: for the scythes, an attack soon after a dash takes the player next to
        /// the nearest enemy within reach, which a zone around the player keeps. The zone is on the
        /// Ignore Raycast layer, which the project's physics settings let touch no layer, so no
        /// other query or trigger sees it.
        /// </summary>
        private static void DashHelper(DashHelperHandler helper)
        {
            helper.Data = Data<DashHelperHandlerData>();
            DashHelperHandlerData.DashParams scythes = new DashHelperHandlerData.DashParams();
            ProgressionData.WeaponFlags();
            scythes.concernedWeapons.AddRange(ProgressionData.Scythes);
            helper.Data.paramsByWeapons.Add(scythes);
            GameObject zone = new GameObject("EnemiesInReach", typeof(BoxCollider2D)) { layer = 2 };
            for (int layer = 0; layer < 32; layer++)
            {
                Physics2D.IgnoreLayerCollision(2, layer);
            }
            zone.transform.SetParent(helper.transform, false);
            BoxCollider2D box = zone.GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f * scythes.maxDistanceToProc + 1f, 4f);
            box.offset = new Vector2(0f, 0.9f);
            helper.collidingEnumerator = zone.AddComponent<CollidingEnumerator>();
            helper.collidingEnumerator.controllerTypes.Add("Enemy");
        }

        /// <summary>The ride up a zip line: full speed after a quarter second, a short boost jump at the top.</summary>
        private static ClassicZiplineHandlerData Zipline()
        {
            ClassicZiplineHandlerData data = Data<ClassicZiplineHandlerData>();
            data.speed = 5f;
            data.startingAccelerationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            data.ExitJumpCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            data.allActionsAtStart = new GameAction[0];
            data.allActionsAtEnd = new GameAction[0];
            data.UpdatableGameAction = new UpdatableGameActionGroup();
            return data;
        }

        /// <summary>
        /// The scythe's combos, on the ground and in the air: the attack input in any direction
        /// gives the first attack, and a second press soon after it the second attack; the attack
        /// held on the ground charges, and its release gives the charged attack.
        /// </summary>
        private static ComboSetData Combos()
        {
            ComboSetData combos = Data<ComboSetData>();
            combos.groundCombo = Combo();
            combos.airCombo = Combo();
            combos.hasChargeAttack = true;
            combos.charge = Data<ComboChargeData>();
            combos.charge.onBeginChargeActions = new GameAction[0];
            combos.charge.onChargeAttackCancel = new GameAction[0];
            combos.charge.toDoDuringChargeGlobal = new UpdatableGameActionGroup();
            combos.charge.attacks = new List<ComboChargeData.ChargeAttack>
            {
                // Released before half a second: a plain attack; after: the charged attack.
                new ComboChargeData.ChargeAttack { maxWaitingTime = 0.5f, toDoDuringCharge = new UpdatableGameActionGroup(), associatedAttack = Element(0) },
                new ComboChargeData.ChargeAttack { maxWaitingTime = 1f, toDoDuringCharge = new UpdatableGameActionGroup(), associatedAttack = Element(2) },
            };
            return combos;
        }

        private static ComboData Combo()
        {
            ComboData combo = Data<ComboData>();
            ComboData.ComboElement first = Element(0);
            first.nextPossibleInput.Add(Element(1));
            // With the rest gauge full and the rest input held, the first attack is the rest attack.
            first.restWeaponAttack = true;
            first.restAttackSetIndex = first.AttackSetIndex;
            first.restAttackIndex = 3;
            combo.comboList.Add(first);
            return combo;
        }

        private static ComboData.ComboElement Element(int attackIndex)
        {
            return new ComboData.ComboElement
            {
                inputType = ComboData.ComboElement.InputComboType.Attack,
                inputDirection = InputBuffer.InputData.Direction.N,
                AttackSetIndex = AttackSetTypeList.GetType("Normal"),
                AttackIndex = attackIndex,
            };
        }

        /// <summary>A spell's combo, on the ground and in the air: one cast on either spell input, for its mana.</summary>
        private static ComboSetData SpellCombos()
        {
            ComboSetData combos = Data<ComboSetData>();
            combos.groundCombo = Data<ComboData>();
            ComboData.ComboElement cast = Element(0);
            cast.inputType = ComboData.ComboElement.InputComboType.Variable;
            cast.manaCostHandle.defaultValue = SpellManaCost;
            combos.groundCombo.comboList.Add(cast);
            combos.airCombo = combos.groundCombo;
            return combos;
        }

        /// <summary>The attack set groups: each scythe's normal set of the two attacks of its combo, its charged attack and its rest attack (the default), each spell's of its cast.</summary>
        private static ASG_Group Weapons()
        {
            AttackSetGroup scytheGroup = Group(Attack(AttackStates[0], AttackDamages[0]), Attack(AttackStates[1], AttackDamages[1]), Attack(AttackStates[3], AttackDamages[3]), Attack(AttackStates[4], AttackDamages[4]));
            AttackSetGroup spellGroup = Group(Attack(AttackStates[2], AttackDamages[2]));
            spellGroup.allAttackSetsData[AttackSetTypeList.GetType("Normal")].allAttacks[0].allData.DefaultData.allGameActions = new[] { new Attack.TimedGameAction { assetReference = WeaponsMore.ByForgeLevel() } };
            scytheGroup.additionnalData = new AttackSetGroupAdditionalData[] { DamageNumbers() };
            SubBehaviours(scytheGroup.allAttackSetsData[AttackSetTypeList.GetType("Normal")].allAttacks, spellGroup.allAttackSetsData[AttackSetTypeList.GetType("Normal")].allAttacks[0]);
            ASG_Group weapons = Data<ASG_Group>();
            weapons.allData.SetDefaultData(scytheGroup);
            weapons.allData.flagToDataCouples = ProgressionData.Scythes.Select(scythe => new ASG_Group.Couple { flag = scythe, data = Named(scytheGroup, scythe) })
                .Concat(ProgressionData.Spells.Select(spell => new ASG_Group.Couple { flag = spell, data = Named(spellGroup, spell) })).ToArray();
            return weapons;
        }

        /// <summary>The weapon's own group: the attacks of group, with the weapon's name and description terms.</summary>
        private static AttackSetGroup Named(AttackSetGroup group, Flag weapon)
        {
            AttackSetGroup named = Data<AttackSetGroup>();
            named.allAttackSetsData = group.allAttackSetsData;
            named.additionnalData = group.additionnalData;
            named.inGameDescription.inGameName = "Weapons/" + weapon.name;
            named.inGameDescription.inGameDescription = "Weapons/" + weapon.name + "_Desc";
            return named;
        }

        private static AttackSetGroup Group(params Attack[] attacks)
        {
            AttackSetGroup group = Data<AttackSetGroup>();
            group.allAttackSetsData[AttackSetTypeList.GetType("Normal")] = new AttackSet { allAttacks = attacks };
            return group;
        }

        /// <summary>100 mana; it refills 20 a second, 0.5 s after a cast, 1.5 s after one that empties it.</summary>
        private static ManaManagerData Mana()
        {
            ManaManagerData mana = Data<ManaManagerData>();
            mana.bonusManaRegenHandle.defaultValue = 1f;
            mana.refillSpeed = 20f;
            mana.emptyRefillSpeed = 20f;
            mana.gameActionOnRefill = new UpdatableGameActionGroup();
            // A full refill's end keeps the HUD's mana bar from its enlarge effect a moment.
            mana.gameactionOnFullRefillEnded = new GameAction[] { ScriptableObject.CreateInstance<DisableManaBarEnlargeAction>() };
            return mana;
        }

        private static Attack Attack(string state, float damage)
        {
            Attack attack = Data<Attack>();
            attack.name = state;
            Attack.AttackData data = Data<Attack.AttackData>();
            data.damageHandle.defaultValue = damage;
            data.durationHandle.defaultValue = AttackLength;
            data.cooldown = 0.05f;
            data.colsAnimationStateName = state;
            data.visualAnimationStateName = state;
            data.actionsToAdd = Data<OnReceiveDamageActionGroup>();
            attack.allData.SetDefaultData(data);
            return attack;
        }

        /// <summary>
        /// The fight collider with a box in front of the player for each attack, on in the middle
        /// of that attack's clip.
        /// </summary>
        private static void BuildFightCollider(GameObject root, ClassicFightComponent fight, Animator visual)
        {
            GameObject cols = new GameObject("FightCollider", typeof(Animator));
            cols.transform.SetParent(root.transform, false);
            FightCollider fightCol = cols.AddComponent<FightCollider>();
            FightColliderData colData = Data<FightColliderData>();
            colData.targetControllerTypes.Add("Enemy");
            colData.targetControllerTypes.Add("GPE");
            colData.targetControllerTypes.Add("Reward");
            fightCol.allData.SetDefaultData(colData);
            fight.fightCol = fightCol;
            fight.fightAnimator = cols.GetComponent<Animator>();
            AnimationClip[] clips = new AnimationClip[AttackStates.Length];
            for (int i = 0; i < AttackStates.Length; i++)
            {
                clips[i] = new AnimationClip { name = AttackStates[i], length = AttackLength };
                GameObject box = new GameObject("AttackBox" + (i + 1), typeof(BoxCollider2D));
                box.transform.SetParent(cols.transform, false);
                BoxCollider2D boxCol = box.GetComponent<BoxCollider2D>();
                boxCol.isTrigger = true;
                boxCol.size = new Vector2(2.5f, 1.6f);
                boxCol.offset = new Vector2(1.4f, 0.9f);
                box.SetActive(false);
                fightCol.atkCols.Add(boxCol);
                AttackAnimation clip = cols.AddComponent<AttackAnimation>();
                clip.animator = fight.fightAnimator;
                clip.stateName = AttackStates[i];
                clip.keyedObjects = new[] { box };
                clip.activeFrom = 0.2f;
                clip.activeTo = 0.8f;
            }
            fight.fightAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
            visual.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        }

        /// <summary>The charge's effects under the player's VFX: one on while charging, one more once fully charged; both off at the release.</summary>
        private static void ChargeFX(PlayerMeleeFightComponent fight, Transform folder)
        {
            GameObject charge = new GameObject("ChargeFX");
            GameObject full = new GameObject("FullChargeFX");
            foreach (GameObject fx in new[] { charge, full })
            {
                fx.transform.SetParent(folder, false);
                fx.SetActive(false);
            }
            fight.FXToActivate = new[] { charge };
            fight.FXToActivateWhenFullCharge = new[] { full };
            fight.FXToDesactivate = new[] { charge, full };
        }

        /// <summary>The player's states, tagged with the names the game's code transitions to.</summary>
        private static List<State> States()
        {
            return new List<State>
            {
                Tagged(new State_PlayerNormalMovement(), "NormalMovement"),
                Tagged(new State_PlayerAttack(), "Attack"),
                Tagged(new State_PlayerDash(), "Dash"),
                Tagged(new State_PlayerCrouch(), "Crouch"),
                Tagged(new State_StickOnWall(), "StickOnWall"),
                Tagged(new State_ZipLine(), "Zipline"),
                Tagged(new State_Hooked(), "Hooked"),
                Tagged(new State_PlayerDead(), "Dead"),
                Tagged(new State_GodMode(), "GodMode"),
                Tagged(new State_Wait(), "Wait"),
                Tagged(new State_CornerTrigger(), "CornerTrigger"),
            };
        }

        private static State Tagged(State state, string tag)
        {
            state.tags.Add(tag);
            return state;
        }

        /// <summary>
        /// What the weapons' attacks do besides their hit: the scythe's first attack turns the
        /// player toward the nearest enemy behind it and makes the dash ready again, its second
        /// pushes through enemies; its charged attack roots the player and cannot come
        /// again for half a second; a spell's cast sends the book in front of the player.
        /// </summary>
        private static void SubBehaviours(Attack[] scythe, Attack cast)
        {
            scythe[0].allData.DefaultData.allPossibleSubBehaviorData = new AttackSubBehaviorData[] { Data<AutoFlipAttackBehaviourData>() };
            scythe[0].allData.DefaultData.allGameActions = new[] { new Attack.TimedGameAction { assetReference = Data<RefreshDashCooldownGameAction>() } };
            scythe[1].allData.DefaultData.allPossibleSubBehaviorData = new AttackSubBehaviorData[] { Data<IgnoreOverlapRepulsorData>() };
            InputMoveAttackData rooted = Data<InputMoveAttackData>();
            rooted.canMoveDuringAttack = false;
            DACooldownHoldAttackData hold = Data<DACooldownHoldAttackData>();
            hold.cooldownHandle.defaultValue = 0.5f;
            hold.onSpecificAttack = true;
            hold.atkList = new[] { scythe[2] };
            scythe[2].allData.DefaultData.allPossibleSubBehaviorData = new AttackSubBehaviorData[] { rooted, hold };
            SetBookAttackData book = Data<SetBookAttackData>();
            book.OffsetFromPlayer = BookPrefab.AttackOffset;
            cast.allData.DefaultData.allPossibleSubBehaviorData = new AttackSubBehaviorData[] { book };
            SpawnFxAction zone = Data<SpawnFxAction>();
            zone.fxToSpawn = SlowZone();
            cast.allData.DefaultData.allGameActions = new[] { new Attack.TimedGameAction { assetReference = zone } };
        }

        /// <summary>The scythe's hits show their damage over what they hit (while the game's option says so); no bonus from behind.</summary>
        private static BackstabModifierAdditionalData DamageNumbers()
        {
            DA_OnHitDisplayDamageAction display = Data<DA_OnHitDisplayDamageAction>();
            display.damageTextPrefab = DamageText();
            display.offset = new Vector3(0f, 2f, 0f);
            BackstabModifierAdditionalData hits = new BackstabModifierAdditionalData();
            hits.onHitAction = new GameAction[] { display };
            return hits;
        }

        /// <summary>A fall of more than FallHeight takes a tenth of the player's life, and as much from the enemies it lands on.</summary>
        private static FallDamageData FallDamage()
        {
            FallDamageData data = Data<FallDamageData>();
            data.fallDamageLevels = new[] { new FallDamageData.FallDamageLevelInfo { height = FallHeight, onTouchGround = new GameAction[0] } };
            data.commonOnTouchGroundAction = new GameAction[0];
            return data;
        }

        /// <summary>The pooled number that shows a hit's damage for a second.</summary>
        private static MagicAsset DamageText()
        {
            const string key = "DamageText";
            if (ResourceLoader.Load(new MagicAsset(key)) == null)
            {
                GameObject root = new GameObject(key);
                root.SetActive(false);
                root.AddComponent<FeedbackTextBehaviour>();
                FirstScene.Text("Damage", root.transform);
                Object.DontDestroyOnLoad(root);
                Addressables.Register(key, root);
            }
            return new MagicAsset(key);
        }

        /// <summary>The pooled zone a cast leaves: for SlowZoneDuration, the enemies in it move SlowZoneModifier slower.</summary>
        private static MagicAsset SlowZone()
        {
            const string key = "SlowZone";
            if (ResourceLoader.Load(new MagicAsset(key)) == null)
            {
                GameObject root = new GameObject(key, typeof(BoxCollider2D), typeof(Animator));
                root.SetActive(false);
                BoxCollider2D box = root.GetComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(5f, 2f);
                box.offset = new Vector2(0f, 1f);
                root.AddComponent<MagicCustomController>().controllerType = "Zone";
                CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
                anim.animator = root.GetComponent<Animator>();
                anim.rendererObjects.Add(root);
                MovementEffectZoneTrigger zone = root.AddComponent<MovementEffectZoneTrigger>();
                zone.anim = anim;
                zone.enumerator = root.AddComponent<CollidingEnumerator>();
                zone.enumerator.controllerTypes.Add("Enemy");
                MovementEffectZoneTriggerData data = Data<MovementEffectZoneTriggerData>();
                data.duration = SlowZoneDuration;
                data.speedModifier = SlowZoneModifier;
                zone.allData.SetDefaultData(data);
                Object.DontDestroyOnLoad(root);
                Addressables.Register(key, root);
            }
            return new MagicAsset(key);
        }

        /// <summary>
        /// The behaviours that play the attacks' sub-behaviours, the turn toward an enemy within
        /// reach (its zone finds the enemies around the player), the camera moved by the right
        /// stick, and the book.
        /// </summary>
        private static void AttackBehaviours(GameObject root)
        {
            root.AddComponent<InputMoveAttackBehavior>();
            root.AddComponent<IgnoreOverlapRepulsorBehaviour>();
            root.AddComponent<DACooldownHoldAttackBehavior>();
            root.AddComponent<AutoFlipAttackBehaviour>();
            AutoFlipAttackHandler flip = root.AddComponent<AutoFlipAttackHandler>();
            flip.Data = Data<AutoFlipAttackHandlerData>();
            flip.Data.paramsByWeapons.Add(new AutoFlipAttackHandlerData.AutoFlipParams { concernedWeapons = new List<Flag>(ProgressionData.Scythes) });
            // On the Ignore Raycast layer, which the project's physics settings keep from touching
            // anything: the other triggers and queries do not take it for the player's body.
            GameObject zone = new GameObject("EnemiesAround", typeof(BoxCollider2D));
            zone.layer = Physics2D.IgnoreRaycastLayer;
            for (int layer = 0; layer < 32; layer++)
            {
                Physics2D.IgnoreLayerCollision(Physics2D.IgnoreRaycastLayer, layer);
            }
            zone.transform.SetParent(root.transform, false);
            BoxCollider2D zoneCol = zone.GetComponent<BoxCollider2D>();
            zoneCol.isTrigger = true;
            zoneCol.size = new Vector2(12f, 3f);
            zoneCol.offset = new Vector2(0f, 0.9f);
            flip.collidingEnumerator = zone.AddComponent<CollidingEnumerator>();
            flip.collidingEnumerator.controllerTypes.Add("Enemy");
            DAPlayerShootTargetManager aim = root.AddComponent<DAPlayerShootTargetManager>();
            aim.uturn = root.GetComponent<UturnHandler>();
            PlayerCameraOffsetInputData camera = Data<PlayerCameraOffsetInputData>();
            camera.inputX = DA_InputType.RightHorizontal;
            camera.inputY = DA_InputType.RightVertical;
            camera.cameraOffsetMultiplier = CameraOffset;
            aim.allData.SetDefaultData(camera);
            BookPrefab.AddHolder(root);
            RestingWeaponBehaviorData rest = root.GetComponent<RestingWeaponBehavior>().allData.DefaultData;
            rest.playerEngaged ??= new UpdatableGameActionGroup();
            rest.playerEngaged.actions.Add(BookPrefab.RestFx());
            rest.bookRestAvailable ??= new UpdatableGameActionGroup();
        }

        /// <summary>
        /// The charge's glow, on from the charge's start to its release or cancel. The charge data
        /// is an asset shared by every player, so its glow is an object of the game's persistent
        /// scene rather than a child of one player.
        /// </summary>
        private static void ChargeFX(ComboChargeData charge)
        {
            GameObject glow = new GameObject("ChargeFX");
            glow.SetActive(false);
            Object.DontDestroyOnLoad(glow);
            ActivePlayerFXOnCharge on = Data<ActivePlayerFXOnCharge>();
            on.Objects = new[] { glow };
            ActivePlayerFXOnCharge off = Data<ActivePlayerFXOnCharge>();
            off.ToDo = ActivePlayerFXOnCharge.Todo.Desactivate;
            off.Objects = on.Objects;
            charge.onBeginChargeActions = new GameAction[] { on };
            charge.onChargeAttackCancel = new GameAction[] { off };
        }

        /// <summary>The renderer's clip events: the idle-waiting clip's end, and the turn.</summary>
        private static void IdleWaiting(GameObject renderer, PlayerControllerAnimation anim, UturnHandler uturn)
        {
            PlayerAnimationEventHandler events = renderer.AddComponent<PlayerAnimationEventHandler>();
            events.playerControllerAnimation = anim;
            events.uturn = uturn;
            renderer.AddComponent<IdleWaitingAnimation>().animator = renderer.GetComponent<Animator>();
        }

        private static T Data<T>() where T : ScriptableObject
        {
            T data = ScriptableObject.CreateInstance<T>();
            data.name = typeof(T).Name;
            return data;
        }
    }
}
