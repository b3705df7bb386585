using Magic.RoomEditor;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// More of a level room's elements as its scene holds them: a trap that strikes when the player
    /// dashes, a bumper and a breakable the player hits, a pair of elevator doors, a platform that
    /// flips on each jump, and a prop kept whole until its secret room is entered.
    /// </summary>
    public static class WorldMore
    {
        public const string TrapAttackState = "TrapStrike";
        public const string DoorLeaveState = "Digging";
        public const string DoorArrivalState = "Arrival";
        public const string DoorStepOutState = "StepOut";

        /// <summary>A trap striking the box above it, of the given damage, when the player starts a dash.</summary>
        public static DashListenerTrapBehaviour DashTrap(Vector3 position, float damage)
        {
            GameObject root = Controller("DashTrap", position, "GPE");
            DashListenerTrapBehaviour trap = root.AddComponent<DashListenerTrapBehaviour>();
            trap.fight = Striker(root, damage);
            trap.data = ScriptableObject.CreateInstance<DashListenerTrapData>();
            root.SetActive(true);
            trap.Activate(true);
            return trap;
        }

        /// <summary>The fight of a trap: one attack of the given damage, striking the box above it while its clip plays.</summary>
        public static ClassicFightComponent Striker(GameObject root, float damage)
        {
            ClassicFightComponent fight = root.AddComponent<ClassicFightComponent>();
            Attack attack = ScriptableObject.CreateInstance<Attack>();
            Attack.AttackData data = ScriptableObject.CreateInstance<Attack.AttackData>();
            data.damageHandle.defaultValue = damage;
            data.durationHandle.defaultValue = 0.5f;
            data.colsAnimationStateName = TrapAttackState;
            attack.allData.SetDefaultData(data);
            AttackSetGroup group = ScriptableObject.CreateInstance<AttackSetGroup>();
            group.allAttackSetsData[AttackSetTypeList.GetType("Normal")] = new AttackSet { allAttacks = new[] { attack } };
            fight.allAttackSetGroups = ScriptableObject.CreateInstance<ASG_Group>();
            fight.allAttackSetGroups.allData.SetDefaultData(group);

            GameObject cols = Child("FightCollider", root);
            Animator animator = cols.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = TrapAttackState, length = 0.5f } } };
            FightCollider fightCol = cols.AddComponent<FightCollider>();
            FightColliderData colData = ScriptableObject.CreateInstance<FightColliderData>();
            colData.targetControllerTypes.Add("Player");
            fightCol.allData.SetDefaultData(colData);
            BoxCollider2D box = Child("Spikes", cols).AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 2f);
            box.offset = new Vector2(0f, 1f);
            box.gameObject.SetActive(false);
            fightCol.atkCols.Add(box);
            AttackAnimation strike = cols.AddComponent<AttackAnimation>();
            strike.animator = animator;
            strike.stateName = TrapAttackState;
            strike.keyedObjects = new[] { box.gameObject };
            fight.fightCol = fightCol;
            fight.fightAnimator = animator;
            return fight;
        }

        /// <summary>A bumper that throws the player up when the player hits it.</summary>
        public static BumperManager Bumper(Vector3 position, float force)
        {
            GameObject root = Hittable("Bumper", position, 1000f);
            BumperManager bumper = root.AddComponent<BumperManager>();
            bumper.dmgReceiver = root.GetComponent<DamageReceiver>();
            bumper.data = ScriptableObject.CreateInstance<BumperManagerData>();
            bumper.data.impulseDirection = Vector2.up;
            bumper.data.impulseForce = force;
            bumper.data.impulseTime = 0.4f;
            bumper.data.animationCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            bumper.data.hitCoolDown = 0.5f;
            bumper.data.playerAnimToPlay = "Bumped";
            bumper.data.airControlCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            root.SetActive(true);
            return bumper;
        }

        /// <summary>A breakable of the given life whose shell, in the way, goes when it breaks.</summary>
        public static SimpleBreakableGPEBehaviour Breakable(Vector3 position, float life)
        {
            GameObject root = Hittable("Breakable", position, life);
            SimpleBreakableGPEBehaviour breakable = root.AddComponent<SimpleBreakableGPEBehaviour>();
            breakable.toDisableOnDeath = new[] { Child("Shell", root) };
            // The shell blocks the way until it goes; the body only takes the hits.
            BoxCollider2D body = root.GetComponent<BoxCollider2D>();
            BoxCollider2D shell = breakable.toDisableOnDeath[0].AddComponent<BoxCollider2D>();
            shell.size = body.size;
            shell.offset = body.offset;
            body.isTrigger = true;
            root.SetActive(true);
            return breakable;
        }

        /// <summary>
        /// One of a pair of elevator doors sharing id: interact at it and the player walks in, the
        /// elevator leaves and the player comes out of the other door as it arrives.
        /// </summary>
        public static GPEDoorTeleporter ElevatorDoor(string id, Vector3 position)
        {
            if (TeleporterManager.singleton == null)
            {
                // Kept across rooms, so a room without teleporters still has its register.
                Object.DontDestroyOnLoad(new GameObject("TeleporterManager").AddComponent<DATeleportManager>().gameObject);
            }
            InputListener listener = WorldElements.Interactable("ElevatorDoor", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            Animator animator = root.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = DoorLeaveState, length = 1f }, new AnimationClip { name = DoorArrivalState, length = 0.5f } },
            };
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = animator;
            // The leaving clip's end event hides the double and sends the player on; the arrival clip's
            // shows the double stepping out, whose clip's end shows the player.
            Clip(animator, DoorLeaveState, nameof(GPESpecialRoomTeleporterEventHandler.HideFakePlayer));
            Clip(animator, DoorArrivalState, nameof(GPESpecialRoomTeleporterEventHandler.StartLevel));

            GPEDoorTeleporter door = root.AddComponent<GPEDoorTeleporter>();
            door.idReference = id;
            door.inputNeed = listener;
            door.animCtrl = anim;
            door.ElevatorAnimArrivalToPlay = DoorArrivalState;
            door.ElevatorAnimDiggingToPlay = DoorLeaveState;
            door.delayBeforePlayingArrivalAnim = 0.2f;
            door.timeAfterLeavingWhenPlayerIsInPlace = 0.2f;
            door.endPositionBeforeElevator = Child("BeforeElevator", root);
            door.endPositionInElevator = Child("InElevator", root);
            door.endPositionInElevator.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            door.bookPosition = Child("BookPosition", root);
            door.bookPosition.transform.localPosition = new Vector3(-0.5f, 1f, 0f);
            door.mask = Child("Mask", root);
            door.mask.SetActive(false);
            door.fakePlayer = Child("FakePlayer", root);
            door.fakePlayer.SetActive(false);
            GameObject fakeRenderer = Child("Renderer", door.fakePlayer);
            CheapControllerAnimation fakeAnim = door.fakePlayer.AddComponent<CheapControllerAnimation>();
            fakeAnim.animator = fakeRenderer.AddComponent<Animator>();
            fakeAnim.rendererObjects.Add(fakeRenderer);
            door.fakePlayerAnimCtrl = fakeAnim;
            root.AddComponent<GPESpecialRoomTeleporterEventHandler>().teleporter = door;
            door.PlayerAnimToPlay = DoorStepOutState;
            fakeAnim.animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = DoorStepOutState, length = 0.5f } } };
            Clip(fakeAnim.animator, DoorStepOutState, nameof(FakePlayer_SpecialTeleporterEventHandler.SpawnRealPlayer));
            fakeRenderer.AddComponent<FakePlayer_SpecialTeleporterEventHandler>().teleporter = door;
            root.SetActive(true);
            return door;
        }

        /// <summary>A platform that turns solid or passable each time the player jumps.</summary>
        public static JumpListenerPlatformBehaviour JumpPlatform(Vector3 position, bool startingState)
        {
            GameObject root = Controller("JumpPlatform", position, "GPE");
            JumpListenerPlatformBehaviour platform = root.AddComponent<JumpListenerPlatformBehaviour>();
            BoxCollider2D box = root.AddComponent<BoxCollider2D>();
            box.size = new Vector2(4f, 0.5f);
            platform.platformCollider = box;
            platform.platformSprite = root.AddComponent<SpriteRenderer>();
            platform.changeTileType = root.AddComponent<ChangeTileTypeBehavior>();
            platform.data = ScriptableObject.CreateInstance<JumpListenerPlatformData>();
            platform.data.startingState = startingState;
            root.SetActive(true);
            return platform;
        }

        /// <summary>A breakable prop of the given life guarded while its room, a secret one, is not entered.</summary>
        public static SecretRoomGPESecurity SecretRoomProp(Vector3 position, float life)
        {
            GameObject root = Breakable(position, life).gameObject;
            root.SetActive(false);
            root.name = "SecretProp";
            SecretRoomGPESecurity security = root.AddComponent<SecretRoomGPESecurity>();
            root.SetActive(true);
            return security;
        }

        /// <summary>An asleep controller of the type with a health manager, its death and a damage receiver.</summary>
        public static GameObject Hittable(string name, Vector3 position, float life)
        {
            GameObject root = Controller(name, position, "GPE");
            BoxCollider2D body = root.AddComponent<BoxCollider2D>();
            body.size = new Vector2(1f, 1f);
            body.offset = new Vector2(0f, 0.5f);
            GenericHealthManagerData lifeData = ScriptableObject.CreateInstance<GenericHealthManagerData>();
            lifeData.maxLifeHandle.defaultValue = life;
            root.AddComponent<ClassicHealthManager>().allData.SetDefaultData(lifeData);
            root.AddComponent<DeathManager>();
            root.AddComponent<DamageReceiver>();
            GameObject renderer = Child("Renderer", root);
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = renderer.AddComponent<Animator>();
            anim.rendererObjects.Add(renderer);
            return root;
        }

        public static GameObject Controller(string name, Vector3 position, string type)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>().controllerType = type;
            return root;
        }

        public static GameObject Child(string name, GameObject parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static void Clip(Animator animator, string state, string endEvent)
        {
            AttackAnimation clip = animator.gameObject.AddComponent<AttackAnimation>();
            clip.animator = animator;
            clip.stateName = state;
            clip.endEvent = endEvent;
        }
    }
}
