using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The player prefab's HUD, anima and rest parts on top of PlayerPrefab, with the anima
    /// particle prefab that flies a gained charge to the HUD.
    /// </summary>
    public static class EconomyPlayer
    {
        public const string AnimaParticleKey = "AnimaUIParticle";
        public const int MaxAnimaCharge = 3;

        /// <summary>An active player at the position, taking over the HUD's widgets.</summary>
        public static GameObject Spawn(Vector3 position)
        {
            Addressables.Register(AnimaParticleKey, AnimaParticle());
            // The prefab wakes with its own parts; it is put to sleep to take these on, as one
            // prefab holding them all would wake.
            GameObject player = PlayerPrefab.Build();
            player.SetActive(false);
            player.transform.position = position;
            PlayerUIBehavior ui = player.GetComponent<PlayerUIBehavior>();
            ui.statusFeedbackHandler = Ensure<StatusFeedbackHandler>(player);
            AnimaManager anima = Ensure<AnimaManager>(player);
            ui.animaManager = anima;
            anima.data = ScriptableObject.CreateInstance<AnimaManagerData>();
            anima.data.maximumAnimaChargeHandle.defaultValue = MaxAnimaCharge;
            anima.data.healingAmountHandle.defaultValue = 25f;
            anima.data.permanentDamageHealingHandle.defaultValue = 25f;
            anima.data.animaHealCooldown.defaultValue = 0.5f;
            anima.data.animaParticle = new MagicAsset(AnimaParticleKey);
            anima.data.allActionsOnAnimaSpawn = new GameAction[0];
            anima.data.allActionsOnRareAnimaSpawn = new GameAction[0];
            foreach (ASG_Group.Couple weapon in player.GetComponent<PlayerMeleeFightComponent>().allAttackSetGroups.allData.flagToDataCouples)
            {
                weapon.data.inGameDescription ??= new FlagInGameDescription();
            }
            player.SetActive(true);
            return player;
        }

        private static T Ensure<T>(GameObject go) where T : Component
        {
            T component = go.GetComponent<T>();
            return component ? component : go.AddComponent<T>();
        }

        /// <summary>The pooled particle that carries a gained charge to the HUD's anima row.</summary>
        private static GameObject AnimaParticle()
        {
            GameObject particle = FirstScene.UI("AnimaParticle", null);
            particle.SetActive(false);
            particle.AddComponent<MagicCustomController>();
            AnimaUIMovement movement = particle.AddComponent<AnimaUIMovement>();
            movement.handle = (RectTransform)particle.transform;
            movement.animaVisual = FirstScene.UI("Anima", particle.transform);
            movement.rareAnimaVisual = FirstScene.UI("RareAnima", particle.transform);
            movement.data = ScriptableObject.CreateInstance<AnimaUIMovementData>();
            movement.data.speedCurve = AnimationCurve.Linear(0f, 0.1f, 1f, 1f);
            movement.data.journeyTime = 1f;
            return particle;
        }
    }
}
