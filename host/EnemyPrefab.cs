using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.StateMachine;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// A ground enemy's prefab as the game's enemy assets hold it: the controller with its movement,
    /// gravity, ground and wall checks, player detector, the state machine with the enemy states,
    /// the combat behaviour that walks to the player, a fight component with one attack, health,
    /// death, damage receiver, stun and statuses; plain data values. A flying enemy flies instead
    /// (no gravity), roams around where it started and circles the player in combat. A keep-away
    /// enemy holds the player between KeepAwayMin and KeepAwayMax in combat.
    /// </summary>
    public static class EnemyPrefab
    {
        public const string AttackState = "Attack1";
        public const float KeepAwayMin = 3f;
        public const float KeepAwayMax = 5f;
        public const string LifeTag = "Enemy";

        /// <summary>An active enemy standing at the position, its attack dealing damage to players.</summary>
        public static MagicCustomController Build(Vector3 position, float damage = 10f, float life = 30f, bool flying = false, bool keepAway = false)
        {
            GameObject root = Make("Enemy", damage, life, flying, keepAway, new GameAction[0]);
            root.transform.position = position;
            root.SetActive(true);
            return root.GetComponent<MagicCustomController>();
        }

        /// <summary>
        /// An enemy asset (inactive, as a prefab is) registered at its key for the rooms' spawners;
        /// its attack's hit runs onHit on the player it hits.
        /// </summary>
        public static void Register(string key, float damage, float life, bool flying, bool keepAway, params GameAction[] onHit)
        {
            GameObject root = Make(key, damage, life, flying, keepAway, onHit);
            Object.DontDestroyOnLoad(root);
            Addressables.Register(key, root);
        }

        /// <summary>The attack of the enemy asset registered at the key.</summary>
        public static Attack.AttackData AttackData(string key)
        {
            GameObject root = (GameObject)ResourceLoader.Load(new MagicAsset(key));
            AttackSetGroup group = root.GetComponent<ComplexFightComponent>().allAttackSetGroups.allData.DefaultData;
            return group.allAttackSetsData[AttackSetTypeList.GetType("Normal")].allAttacks[0].allData.DefaultData;
        }

        private static GameObject Make(string name, float damage, float life, bool flying, bool keepAway, GameAction[] onHit)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            BoxCollider2D body = root.AddComponent<BoxCollider2D>();
            body.size = new Vector2(0.8f, 1.6f);
            body.offset = new Vector2(0f, 0.8f);

            MagicCustomController controller = root.AddComponent<MagicCustomController>();
            controller.controllerType = "Enemy";
            controller.controllerTags.Add("Enemy");

            StateMachine machine = root.AddComponent<StateMachine>();
            BaseControllerMovement movement = flying ? root.AddComponent<FlyControllerMovement>() : root.AddComponent<GroundControllerMovement>();
            if (!flying)
            {
                root.AddComponent<GenericGravityHandler>();
            }
            ControllerMovementData moveData = Data<ControllerMovementData>();
            moveData.speedXHandle.defaultValue = 3f;
            movement.allData.SetDefaultData(moveData);
            root.AddComponent<GroundCheck>();
            root.AddComponent<WallCheckController>();
            root.AddComponent<UturnHandler>().allData.SetDefaultData(Data<UturnHandlerData>());
            root.AddComponent<PlayerDetectorBehavior>().allData.SetDefaultData(Data<PlayerDetectorBehavior.Data>());
            root.AddComponent<SurprisedHandler>().defaultSurprise.duration = 0.3f;
            CombatBehaviorHandler combat = root.AddComponent<CombatBehaviorHandler>();
            combat.decisionCooldown = 0.5f;
            if (flying)
            {
                root.AddComponent<FlyRoamingHandler>();
                root.AddComponent<RoomChangeDetector>();
                root.AddComponent<PatternDetector>();
                FlyAroundPlayerHandler around = root.AddComponent<FlyAroundPlayerHandler>();
                around.allData.SetDefaultData(Data<FlyAroundPlayerData>());
                combat.myCombatBehavior = around;
            }
            else
            {
                root.AddComponent<GroundRoamingHandler>();
                if (keepAway)
                {
                    StayAwayFromPlayerCombatBehavior away = root.AddComponent<StayAwayFromPlayerCombatBehavior>();
                    away.minDistance = KeepAwayMin;
                    away.maxDistance = KeepAwayMax;
                }
                else
                {
                    root.AddComponent<GoTowardsPlayerCombatBehavior>().stopMovingWhenAtDistance = 1.5f;
                }
            }
            root.AddComponent<DAStunHandler>().allData.SetDefaultData(Data<StunHandlerData>());
            root.AddComponent<EjectionManager>();
            GenericHealthManagerData lifeData = Data<GenericHealthManagerData>();
            lifeData.maxLifeHandle.defaultValue = life;
            // The tag of an enemy's life, which the difficulties raise.
            lifeData.maxLifeHandle.variableTags.Add(LifeTag);
            root.AddComponent<GenericControllerHealthManager>().allData.SetDefaultData(lifeData);
            SimpleDeathManager death = root.AddComponent<SimpleDeathManager>();
            root.AddComponent<DamageReceiver>();
            root.AddComponent<StatusBehavior>();
            root.AddComponent<DAEnemyShootTargetManager>();
            // The player walking into it is pushed back.
            root.AddComponent<OverlapRepulsorBehaviour>();

            GameObject renderer = Child("Renderer", root, typeof(Animator));
            Animator visual = renderer.GetComponent<Animator>();
            visual.runtimeAnimatorController = Controller(Clip(AttackState, 0.5f));
            ControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = visual;
            anim.rendererObjects.Add(renderer);
            AnimationEvents(root, renderer, anim);
            AttackBehaviours(root, controller, anim);

            ComplexFightComponent fight = root.AddComponent<ComplexFightComponent>();
            fight.allData.SetDefaultData(Data<ComplexFightData>());
            fight.animContr = anim;
            fight.allAttackSetGroups = Weapon(damage, onHit);
            BuildFightCollider(root, fight, visual);

            machine.states = States(flying ? new State_FlyRoaming() : new State_GroundRoaming());
            // A flyer patrols from the start; a ground enemy waits to see a player.
            machine.defaultState = flying ? "Roaming" : "Waiting";
            // The prefab's death action sends the machine to its dead state.
            death.onDeathActions.Add(ScriptableObject.CreateInstance<DeadStateAction>());
            return root;
        }

        /// <summary>
        /// A flying enemy asset registered at its key that circles high above the player and dives
        /// at it (FlyAroundAndChargePlayer); the dive's arrival strikes with its attack, whose hit runs onHit.
        /// </summary>
        public static void RegisterCharger(string key, float damage, float life, params GameAction[] onHit)
        {
            GameObject root = Make(key, damage, life, true, false, onHit);
            Object.DestroyImmediate(root.GetComponent<FlyAroundPlayerHandler>());
            FlyAroundAndChargePlayer charge = root.AddComponent<FlyAroundAndChargePlayer>();
            FlyAroundAndChargePlayerData data = Data<FlyAroundAndChargePlayerData>();
            data.flyAroundDuration = new Vector2(1f, 2f);
            data.flyHight = 3f;
            data.chargeSpeedRatio = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            data.chargeOverrideSpeedX = 8f;
            data.chargeOverrideSpeedY = 8f;
            data.onHitActions = new GameAction[0];
            charge.allData.SetDefaultData(data);
            root.GetComponent<CombatBehaviorHandler>().myCombatBehavior = charge;
            // From high up it sees farther than a ground enemy.
            root.GetComponent<PlayerDetectorBehavior>().allData.DefaultData.detectionRadius = 9f;
            Object.DontDestroyOnLoad(root);
            Addressables.Register(key, root);
        }

        /// <summary>The renderer's clip events: a flyer's turn, move and attack-end events, or a ground enemy's turn and attack-end events.</summary>
        private static void AnimationEvents(GameObject root, GameObject renderer, ControllerAnimation anim)
        {
            if (root.GetComponent<FlyAroundPlayerHandler>() != null)
            {
                FlyingEnemiesAnimationEventHandler flyer = renderer.AddComponent<FlyingEnemiesAnimationEventHandler>();
                flyer.flyAround = root.GetComponent<FlyAroundPlayerHandler>();
                flyer.uturn = root.GetComponent<UturnHandler>();
                flyer.playerDetector = root.GetComponent<PlayerDetectorBehavior>();
                return;
            }
            EnemyAnimationEventHandler events = renderer.AddComponent<EnemyAnimationEventHandler>();
            events.playerControllerAnimation = (CheapControllerAnimation)anim;
            events.uturn = root.GetComponent<UturnHandler>();
            events.playerDetector = root.GetComponent<PlayerDetectorBehavior>();
        }

        /// <summary>The fight collider, its attack box in front of the enemy and the animator whose attack clip turns the box on.</summary>
        private static void BuildFightCollider(GameObject root, ComplexFightComponent fight, Animator visual)
        {
            GameObject cols = Child("FightCollider", root, typeof(Animator));
            FightCollider fightCol = cols.AddComponent<FightCollider>();
            FightColliderData colData = Data<FightColliderData>();
            colData.targetControllerTypes.Add("Player");
            fightCol.allData.SetDefaultData(colData);
            GameObject box = Child("AttackBox", cols, typeof(BoxCollider2D));
            BoxCollider2D boxCol = box.GetComponent<BoxCollider2D>();
            boxCol.isTrigger = true;
            boxCol.size = new Vector2(2f, 1.4f);
            boxCol.offset = new Vector2(1f, 0.8f);
            box.SetActive(false);
            fightCol.atkCols.Add(boxCol);

            fight.fightCol = fightCol;
            fight.fightAnimator = cols.GetComponent<Animator>();
            fight.fightAnimator.runtimeAnimatorController = Controller(Clip(AttackState, 0.5f));
            AttackAnimation colsClip = cols.AddComponent<AttackAnimation>();
            colsClip.animator = fight.fightAnimator;
            colsClip.stateName = AttackState;
            colsClip.keyedObjects = new[] { box };
            colsClip.activeFrom = 0.3f;
            colsClip.activeTo = 0.8f;
            colsClip.fight = fight;
            AttackAnimation visualClip = visual.gameObject.AddComponent<AttackAnimation>();
            visualClip.animator = visual;
            visualClip.stateName = AttackState;
            visualClip.endEvent = "AttackEnd";
            visualClip.fight = fight;
        }

        /// <summary>The enemy's weapon: a normal attack set of one attack.</summary>
        private static ASG_Group Weapon(float damage, GameAction[] onHit)
        {
            Attack attack = Data<Attack>();
            Attack.AttackData data = Data<Attack.AttackData>();
            data.damageHandle.defaultValue = damage;
            data.durationHandle.defaultValue = 0.5f;
            data.cooldown = 0.5f;
            data.colsAnimationStateName = AttackState;
            data.visualAnimationStateName = AttackState;
            data.actionsToAdd = Data<OnReceiveDamageActionGroup>();
            data.actionsToAdd.actions.AddRange(onHit);
            PrepareAttackDurationData prepare = Data<PrepareAttackDurationData>();
            prepare.releaseAfter = 0.25f;
            data.allPossibleSubBehaviorData = new AttackSubBehaviorData[] { prepare, Data<IgnoreOneWayAttackData>() };
            attack.allData.SetDefaultData(data);
            AttackSetGroup group = Data<AttackSetGroup>();
            group.allAttackSetsData[AttackSetTypeList.GetType("Normal")] = new AttackSet { allAttacks = new[] { attack } };
            ASG_Group weapons = Data<ASG_Group>();
            weapons.allData.SetDefaultData(group);
            return weapons;
        }

        /// <summary>
        /// What its attacks do besides their hit: the wind-up's release a quarter second in, a drop
        /// through the one-way platform it lands on above the player, a longer attack where the
        /// data says (the mini boss's).
        /// </summary>
        private static void AttackBehaviours(GameObject root, MagicCustomController controller, ControllerAnimation anim)
        {
            // Its own Awake hides the one that links the behaviour, so the prefab holds its links.
            PrepareAttackDurationBehaviour prepare = root.AddComponent<PrepareAttackDurationBehaviour>();
            prepare.controller = controller;
            prepare.animation = anim;
            root.AddComponent<IgnoreOneWayAttackBehaviour>();
            root.AddComponent<AtkDurationAttackBehavior>();
        }

        /// <summary>The enemy's states, tagged with the names the game's code transitions to.</summary>
        private static List<State> States(State roaming)
        {
            return new List<State>
            {
                Tagged(new State_EnemyWaiting(), "Waiting"),
                Tagged(roaming, "Roaming"),
                Tagged(new State_Surprised(), "Surprised"),
                Tagged(new State_Combat(), "Combat"),
                Tagged(new State_EnemyAttack(), "Attack"),
                Tagged(new State_Stun(), "Stun"),
                Tagged(new State_Freeze(), "Freeze"),
                Tagged(new State_EnemyEjected(), "Ejected"),
                Tagged(new State_Wait(), "Wait"),
                Tagged(new State_EnemyDead(), "Dead"),
            };
        }

        private static State Tagged(State state, string tag)
        {
            state.tags.Add(tag);
            return state;
        }

        private static GameObject Child(string name, GameObject parent, params System.Type[] components)
        {
            GameObject child = new GameObject(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        private static RuntimeAnimatorController Controller(params AnimationClip[] clips)
        {
            return new RuntimeAnimatorController { animationClips = clips };
        }

        private static T Data<T>() where T : ScriptableObject
        {
            T data = ScriptableObject.CreateInstance<T>();
            data.name = typeof(T).Name;
            return data;
        }
    }
}
