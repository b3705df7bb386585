using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The player's book, as the book asset holds it: a controller that flies after its target
    /// above the player's shoulder, and to the attack target when a spell's cast sends it, with the
    /// attack clip whose end event sends it back; the list of its attack positions; the player's
    /// part that spawns it in a run; and the lobby's stand where it waits between runs.
    /// </summary>
    public static class BookPrefab
    {
        public const string AssetKey = "Book";
        public const string RestFxKey = "BookRestFX";

        /// <summary>Where a cast sends the book, from the player.</summary>
        public static readonly Vector2 AttackOffset = new Vector2(1.5f, 1.5f);

        /// <summary>Set on the player once its book is spawned; the casts drive the book only then.</summary>
        public static Flag TakenFlag { get; private set; }

        /// <summary>The player's book holder and the behaviour that sends the book where an attack tells.</summary>
        public static void AddHolder(GameObject player)
        {
            if (ResourceLoader.Load(new MagicAsset(AssetKey)) == null)
            {
                Register();
            }
            BookHolder holder = player.AddComponent<BookHolder>();
            holder.BookAsset = new MagicAsset(AssetKey);
            holder.booktarget = Child("BookTarget", player.transform, new Vector3(-0.8f, 2.2f, 0f));
            holder.bookAttack = Child("BookAttack", player.transform, Vector3.zero);
            holder.bookTakenFlag = TakenFlag;
            holder.bookHolderData = ScriptableObject.CreateInstance<BookHolderData>();
            player.AddComponent<SetBookAttackPositionBehavior>();
        }

        /// <summary>The book's loop of fx while the player holds the rest attack ready.</summary>
        public static BookSpawnFxLoopUpdatableAction RestFx()
        {
            BookSpawnFxLoopUpdatableAction fx = ScriptableObject.CreateInstance<BookSpawnFxLoopUpdatableAction>();
            fx.fxToSpawn = new MagicAsset(RestFxKey);
            return fx;
        }

        /// <summary>
        /// The lobby's book stand: the book lies there once the player's data is loaded (the empty
        /// stand shown before), and the flag that keeps the book from the player is lifted.
        /// </summary>
        public static BookAvailabilityManager Stand(Transform lobby, Vector3 position)
        {
            Transform root = Child("BookStand", lobby, position).transform;
            root.gameObject.SetActive(false);
            root.gameObject.AddComponent<MagicCustomController>();
            BookAvailabilityManager stand = root.gameObject.AddComponent<BookAvailabilityManager>();
            stand.bookAvailableContainer = Child("BookAvailable", root, Vector3.zero);
            stand.bookAvailableContainer.SetActive(false);
            stand.bookDisableContainer = Child("BookMissing", root, Vector3.zero);
            stand.disableBookFlag = ScriptableObject.CreateInstance<Flag>();
            stand.disableBookFlag.name = "BookDisabled";
            root.gameObject.SetActive(true);
            return stand;
        }

        private static void Register()
        {
            TakenFlag = ScriptableObject.CreateInstance<Flag>();
            TakenFlag.name = "BookTaken";
            BookTargetListData positions = ScriptableObject.CreateInstance<BookTargetListData>();
            positions.attackTargetList.Add(new BookTargetListData.AttacktargetList { name = BookTargetListData.BookAttackPosition.Front, position = AttackOffset });
            Resources.Register(nameof(BookTargetListData), positions);

            GameObject root = new GameObject(AssetKey);
            root.SetActive(false);
            root.AddComponent<MagicCustomController>().controllerType = "Book";
            GameObject renderer = Child("Renderer", root.transform, Vector3.zero);
            Animator animator = renderer.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Attack", length = PlayerPrefab.AttackLength } } };
            renderer.AddComponent<SpriteRenderer>();
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = animator;
            anim.rendererObjects.Add(renderer);
            BookBehavior book = root.AddComponent<BookBehavior>();
            book.allData.SetDefaultData(ScriptableObject.CreateInstance<ControllerMovementData>());
            book.bookData = ScriptableObject.CreateInstance<BookBehaviorData>();
            renderer.AddComponent<BookAnimEventHolder>();
            AttackAnimation clip = renderer.AddComponent<AttackAnimation>();
            clip.animator = animator;
            clip.stateName = "Attack";
            clip.endEvent = nameof(BookAnimEventHolder.GoBackInPlace);
            Object.DontDestroyOnLoad(root);
            Addressables.Register(AssetKey, root);

            GameObject fx = new GameObject(RestFxKey);
            fx.SetActive(false);
            Object.DontDestroyOnLoad(fx);
            Addressables.Register(RestFxKey, fx);
        }

        private static GameObject Child(string name, Transform parent, Vector3 position)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = position;
            return child;
        }
    }
}
