using Magic.Gameplay.GameRunEvents.Actions;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The player's anima data that gives charges, and the particle prefab that flies a gained
    /// charge to the HUD.
    /// </summary>
    public static class EconomyPlayer
    {
        public const string AnimaParticleKey = "AnimaUIParticle";
        public const int MaxAnimaCharge = 3;

        /// <summary>
        /// The player's anima data: a few charges, each healing a quarter of the default life; a
        /// charge gained flies to the HUD as the particle registered here.
        /// </summary>
        public static AnimaManagerData AnimaData()
        {
            Addressables.Register(AnimaParticleKey, AnimaParticle());
            AnimaManagerData data = ScriptableObject.CreateInstance<AnimaManagerData>();
            data.maximumAnimaChargeHandle.defaultValue = MaxAnimaCharge;
            data.healingAmountHandle.defaultValue = 25f;
            data.permanentDamageHealingHandle.defaultValue = 25f;
            data.animaHealCooldown.defaultValue = 0.5f;
            data.animaParticle = new MagicAsset(AnimaParticleKey);
            data.allActionsOnAnimaSpawn = new GameAction[0];
            data.allActionsOnRareAnimaSpawn = new GameAction[0];
            data.allActionsOnHealing = new GameAction[] { RunAchievements.Send<UseAnimaGameRunEventCreator>() };
            SendGameRunEventAction rare = RunAchievements.Send<UseAnimaGameRunEventCreator>();
            ((UseAnimaGameRunEventCreator)rare.creator).isRareAnima = true;
            data.allActionsOnHealingWithRareAnima = new GameAction[] { rare };
            return data;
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
            Object.DontDestroyOnLoad(particle);
            return particle;
        }
    }
}
