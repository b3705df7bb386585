using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// Room objects of anima and rewards: the anima roulette, the anima cooler with its
    /// drifting charges, an anima vial and an enemy spawner whose enemies try to drop a reward on
    /// death.
    /// </summary>
    public static class EconomyExtras
    {
        public const string RewardEnemyKey = "RewardEnemy";

        /// <summary>A roulette that spends a charge of anima and pays out one of the rewards.</summary>
        public static AnimaBoost Roulette(Vector3 position, params AnimaBoostData.AnimaBoostReward[] rewards)
        {
            InputListener listener = WorldElements.Interactable("AnimaBoost", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            AnimaBoost boost = root.AddComponent<AnimaBoost>();
            boost.anim = Animation(root);
            boost.inputListener = listener;
            boost.iconAnimaBoostSprite = Child("Icon", root.transform).AddComponent<SpriteRenderer>();
            boost.infoModule = FirstScene.Module<UIModule>("AnimaBoostInfo", root.transform);
            boost.infoUIAnimator = boost.infoModule.gameObject.AddComponent<Animator>();
            boost.data = ScriptableObject.CreateInstance<AnimaBoostData>();
            boost.data.possibleLoot = new List<AnimaBoostData.AnimaBoostReward>(rewards);
            foreach (AnimaBoostData.AnimaBoostReward reward in rewards)
            {
                boost.data.totalWeight += reward.weight;
            }
            boost.data.minMaxRouletteTime = new Vector2(1f, 2f);
            boost.data.toDoWhenPressButton = new List<GameAction>();
            boost.data.toDoStartAnima = new List<GameAction>();
            boost.data.updatableRouletteActions = new UpdatableGameActionGroup();
            boost.data.toDoEndRoulette = new List<GameAction>();
            boost.data.NoEnoughtAnima = new List<GameAction>();
            root.SetActive(true);
            return boost;
        }

        public static AnimaBoostData.AnimaBoostReward Reward(int weight, params GameAction[] actions)
        {
            return new AnimaBoostData.AnimaBoostReward { weight = weight, rewardActions = new List<GameAction>(actions), feedbackActions = new List<GameAction>() };
        }

        /// <summary>
        /// A cooler that tries to turn a charge of anima rare, its chance read on the curve at the
        /// count of failures; the charges inside drift about.
        /// </summary>
        public static AnimaCoolerManager Cooler(Vector3 position, AnimationCurve probabilityOverFails)
        {
            InputListener listener = WorldElements.Interactable("AnimaCooler", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            AnimaCoolerManager cooler = root.AddComponent<AnimaCoolerManager>();
            cooler.anim = Animation(root);
            cooler.inputListener = listener;
            cooler.data = ScriptableObject.CreateInstance<AnimaCoolerManagerData>();
            cooler.data.probabilityOverFails = probabilityOverFails;
            GameObject charge = Child("AnimaInside", root.transform);
            charge.AddComponent<AnimaMovementInCooler>().maxHeight = 0.5f;
            charge.AddComponent<AnimaCoolerAnimaMovement>();
            root.SetActive(true);
            return cooler;
        }

        /// <summary>A vial broken by a strike (a GPE the player's attacks reach) whose anima visual goes once it is hit.</summary>
        public static AnimaVialManager Vial(Vector3 position)
        {
            GameObject root = new GameObject("AnimaVial", typeof(BoxCollider2D));
            root.SetActive(false);
            // Hit, but walked through.
            root.GetComponent<BoxCollider2D>().isTrigger = true;
            root.transform.position = position;
            root.AddComponent<MagicCustomController>().controllerType = "GPE";
            GenericHealthManagerData life = ScriptableObject.CreateInstance<GenericHealthManagerData>();
            life.maxLifeHandle.defaultValue = 1f;
            root.AddComponent<ClassicHealthManager>().allData.SetDefaultData(life);
            root.AddComponent<SimpleDeathManager>();
            root.AddComponent<DamageReceiver>();
            AnimaVialManager vial = Child("Vial", root.transform).AddComponent<AnimaVialManager>();
            vial.ObjectToHideOnDeath = new[] { Child("Anima", vial.transform) };
            root.SetActive(true);
            return vial;
        }

        /// <summary>
        /// A spawner of the category holding the enemy asset whose death tries to drop a reward,
        /// spawning it on start; an arena spawner waits for its queue to be spawned.
        /// </summary>
        public static BasicObjectSpawner RewardSpawner(Vector3 position, int category, bool arena)
        {
            if (ResourceLoader.Load(new MagicAsset(RewardEnemyKey)) == null)
            {
                GameObject enemy = EnemyPrefab.Build(Vector3.zero).gameObject;
                enemy.SetActive(false);
                enemy.name = RewardEnemyKey;
                enemy.GetComponent<SimpleDeathManager>().onDeathActions.Add(ScriptableObject.CreateInstance<TryToLootRewardAction>());
                Object.DontDestroyOnLoad(enemy);
                Addressables.Register(RewardEnemyKey, enemy);
            }
            GameObject root = new GameObject(arena ? "ArenaSpawner" : "EnemySpawner");
            root.SetActive(false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            // The money manager hands a room's money to its spawners, by the room they stand in.
            root.AddComponent<RoomChangeDetector>();
            BasicObjectSpawner spawner = arena ? root.AddComponent<GPEArenaSpawnEnnemies>() : root.AddComponent<ObjectSpawnOnStart>();
            spawner.category = category;
            spawner.ToSpawn = new List<MagicAsset> { new MagicAsset(RewardEnemyKey) };
            root.SetActive(true);
            return spawner;
        }

        /// <summary>
        /// A possibility of reward from enemies of the category, drawn from the assets, with a
        /// chance that grows with each death that dropped nothing.
        /// </summary>
        public static RewardManagerData.RewardPossibility RewardPossibility(int id, int category, float baseChance, AnimationCurve increase, params MagicAsset[] rewards)
        {
            RewardManagerData.RewardPossibility possibility = new RewardManagerData.RewardPossibility { ID = id, baseChance = baseChance, increaseChanceByNoDropOccurences = increase };
            possibility.authorizedSpawnerCategories.Add(category);
            possibility.possiblesRewards.randomL = ScriptableObject.CreateInstance<RandomList>();
            foreach (MagicAsset reward in rewards)
            {
                possibility.possiblesRewards.randomL.allAssets.allAssets.Add(new AssetAndWeight { asset = reward });
            }
            return possibility;
        }

        /// <summary>The animation of a room object or pickable, on an animator of its renderer.</summary>
        public static CheapControllerAnimation Animation(GameObject root)
        {
            GameObject renderer = Child("Renderer", root.transform);
            CheapControllerAnimation anim = root.AddComponent<CheapControllerAnimation>();
            anim.animator = renderer.AddComponent<Animator>();
            anim.rendererObjects.Add(renderer);
            return anim;
        }

        private static GameObject Child(string name, Transform parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
