/*
 * Builds the gameplay HUD under the canvas. A HUDLink root holds the life and mana bars, the
 * currency counter, the anima row, the status row and the collectibles' counter. The rest-weapon
 * UI, four weapon displays and the notification are placed directly on the canvas, outside that
 * root. The static widget pools are first cleared of destroyed entries. The root is activated only
 * once everything is wired, and its HUDLink is returned for a spawned player to take over.
 */
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The in-game HUD as the gameplay canvas holds it: a HUD link with the life, mana and rest
    /// bars, the currency counters, the collectibles' counter and the anima row, which a spawned player takes over.
    /// </summary>
    public static class EconomyHud
    {
        /// <summary>
        /// The number of anima slots; the anima particle array and its slot objects are sized by
        /// it.
        /// </summary>
        public const int AnimaSlots = 5;

        public static HUDLink Build(Transform canvas)
        {
            // The pools are static and outlive a boot; the widgets of a former boot are gone.
            UIObjectsList.availableLifeBars.RemoveAll(w => w == null);
            // These null tests use Unity's overloaded equality, which also holds for destroyed
            // objects, so widgets from a former boot are dropped.
            UIObjectsList.availableManaBars.RemoveAll(w => w == null);
            UIObjectsList.availableWeaponInfo.RemoveAll(w => w == null);
            UIObjectsList.availableCurrencyInfo.RemoveAll(w => w == null);
            UIObjectsList.uiAnima.RemoveAll(w => w == null);
            UIObjectsList.statuUIManagers.RemoveAll(w => w == null);

            // Built inactive so that the link's Awake sees its widgets, as a loaded prefab does.
            GameObject root = FirstScene.UI("HUD", canvas);
            // HUDLink is added while the root is inactive, so its Awake waits for the
            // SetActive(true) at the end.
            root.SetActive(false);
            HUDLink link = root.AddComponent<HUDLink>();
            GameObject bars = FirstScene.UI("Bars", root.transform);

            // Bar supplies the main and auxiliary images; the life bar also adds its max-health
            // effect, barrier background and one barrier-charge icon.
            DeathApprenticeLifeBarUI life = Bar<DeathApprenticeLifeBarUI>("LifeBar", bars.transform);
            life.maxHealthFX = (RectTransform)FirstScene.UI("MaxHealthFX", life.transform).transform;
            life.barrierBarBackground = FirstScene.UI("Barrier", life.transform);
            life.barrierChargeIcon = new[] { FirstScene.UI("BarrierCharge", life.transform) };
            life.animator = life.gameObject.AddComponent<Animator>();
            // Off until the player's life first falls low.
            life.lowLifeEffect = FirstScene.UI("LowLife", life.transform);
            life.lowLifeEffect.SetActive(false);
            life.enlargeVFX = FirstScene.UI("Enlarge", life.transform);
            life.enlargeAction = new GameAction[0];
            life.textToFillTMP = FirstScene.Text("LifeText", life.transform);
            // The mark that runs along the bar's edge, between three points, as the life changes.
            HealthUIFeedback edge = life.gameObject.AddComponent<HealthUIFeedback>();
            edge.lifebar = life;
            edge.feedback = (RectTransform)FirstScene.UI("HealthFeedback", life.transform).transform;
            // Three points at local x 0, 100 and 200 along the bar, which the edge feedback moves
            // between.
            for (int i = 0; i < 3; i++)
            {
                RectTransform point = (RectTransform)FirstScene.UI("Point" + i, life.transform).transform;
                point.localPosition = new Vector3(100f * i, 0f, 0f);
                edge.points.Add(point);
            }
            link.lifeBartolink = life;

            // The mana bar reads a CanvasGroup already on its object; GetComponent gives null if
            // there is none.
            DeathApprenticeManaBarUI mana = Bar<DeathApprenticeManaBarUI>("ManaBar", bars.transform);
            mana.canvasGroup = mana.GetComponent<CanvasGroup>();
            mana.enlargeVFX = FirstScene.UI("Enlarge", mana.transform);
            mana.enlargeAction = new GameAction[0];
            link.manaBartolink = mana;

            // The HUD counter ticks at a rate of 0.05, which Currencies stores in
            // increaseTickRate.
            link.currencyInfoLink = Currencies("HUD_Currency", root.transform, 0.05f);
            link.uiAnima = Anima(root.transform);
            // The status effects row lives under the HUD root, so it shows and hides with the HUD.
            link.statuUIManager = FirstScene.Module<EffectFeedbackUIManager>("StatusRow", root.transform);
            link.additionnalHUDElements = new GameObject[0];
            // The collectibles' counter, shown and hidden with the HUD by the player's UI.
            CollectibleInfoUI collectibles = FirstScene.Module<CollectibleInfoUI>("CollectibleInfo", root.transform);
            collectibles.counter = collectibles.gameObject.AddComponent<CounterUI>();
            collectibles.counter.counterText = FirstScene.Text("Collectibles", collectibles.transform);
            // The life bar keeps its horizontal scale in ratio to its width (1 at its first width).
            MaintainScaleRatio ratio = life.gameObject.AddComponent<MaintainScaleRatio>();
            ratio.rectTransform = (RectTransform)life.transform;
            ratio.applyToHorizontalScale = true;
            // The reference size is the bar's width at build time, floored at 1: a width of 0
            // before layout becomes 1, with scale 1 at that size.
            ratio.horizontalInfo = new MaintainScaleRatio.ScaleInfo { size = Mathf.Max(1f, ratio.rectTransform.rect.width), scale = 1f };

            // The rest UI sits on the canvas rather than under the HUD root, so it is not held
            // back by the root's inactive state.
            RestWeaponUI rest = FirstScene.Module<RestWeaponUI>("RestWeaponUI", canvas);
            rest.restBar = Bar<DeathApprenticeRestBarUI>("RestBar", rest.transform);
            rest.Vignette = FirstScene.Module<UIModule>("Vignette", rest.transform);
            rest.speedLineFX = FirstScene.Module<UIModule>("SpeedLines", rest.transform);
            rest.RestReadyImage = FirstScene.UI("RestReady", rest.transform);
            rest.fullBarRestVFX = FirstScene.UI("FullBarVFX", rest.transform);
            rest.currentLifeFxFeedback = FirstScene.UI("LifeFX", rest.transform);

            // The four weapon displays are only created here; their components are not kept, and
            // their names tell them apart.
            foreach (string name in new[] { "WeaponDisplayScythe", "WeaponDisplayAdditional1", "WeaponDisplayAdditional2", "TrashWeaponDisplay" })
            {
                WeaponDisplay(name, canvas);
            }

            // The notification module gets an Image child and a message text.
            InGameNotificationUI notification = FirstScene.Module<InGameNotificationUI>("InGameNotificationUI", canvas);
            notification.notificationImage = FirstScene.UI("Image", notification.transform, typeof(Image)).GetComponent<Image>();
            notification.notificationText = FirstScene.Text("Message", notification.transform);

            // Activating the root runs HUDLink's startup with every widget already linked.
            root.SetActive(true);
            return link;
        }

        /// <summary>
        /// Each display gets its own fresh data instance, image children, a charge-count object
        /// with its text, and an Animator. The canvas must be a RectTransform, or the cast throws.
        /// </summary>
        private static WeaponDisplayHUD WeaponDisplay(string name, Transform canvas)
        {
            WeaponDisplayHUD display = FirstScene.Module<WeaponDisplayHUD>(name, canvas);
            display.data = ScriptableObject.CreateInstance<WeaponDisplayHUDData>();
            display.weaponImage = FirstScene.UI("Weapon", display.transform, typeof(Image)).GetComponent<Image>();
            display.backgroundFillImage = FirstScene.UI("Fill", display.transform, typeof(Image)).GetComponent<Image>();
            display.chargeCountGO = FirstScene.UI("Charges", display.transform);
            display.chargeCountText = FirstScene.Text("Count", display.chargeCountGO.transform);
            display.animator = display.gameObject.AddComponent<Animator>();
            display.baseCanvas = (RectTransform)canvas;
            return display;
        }

        /// <summary>
        /// Shared bar setup for any ProgressBarUI: Main and Auxiliary images, with the bar's own
        /// RectTransform as its progress rect.
        /// </summary>
        private static T Bar<T>(string name, Transform parent) where T : ProgressBarUI
        {
            T bar = FirstScene.Module<T>(name, parent);
            bar.mainBar = FirstScene.UI("Main", bar.transform, typeof(Image)).GetComponent<Image>();
            bar.auxiliaryBar = FirstScene.UI("Auxiliary", bar.transform, typeof(Image)).GetComponent<Image>();
            bar.progressBarRectTransform = (RectTransform)bar.transform;
            return bar;
        }

        /// <summary>A counter of the main currency and the run timer (the HUD's, shown while it changes, and the pause menu's own).</summary>
        public static DeathApprenticeCurrencyUI Currencies(string name, Transform parent, float increaseTickRate)
        {
            DeathApprenticeCurrencyUI ui = FirstScene.Module<DeathApprenticeCurrencyUI>(name, parent);
            GameObject part = FirstScene.UI("Gold", ui.transform);
            ui.currencies.Add(new DeathApprenticeCurrencyUI.CurrencyUI
            {
                currency = CollectibleType.GOLD,
                uiParts = new[] { part },
                currencyText = FirstScene.Text("Count", part.transform),
                currencyAnim = new[] { part.AddComponent<Animator>() },
                fadeGroup = new[] { part.GetComponent<CanvasGroup>() },
            });
            ui.increaseTickRate = increaseTickRate;
            // A straight line from (0, 1) to (1000, 100); read at 500 it gives 1 + 500 × 99 / 1000
            // = 50.5.
            ui.stepSpeed = AnimationCurve.Linear(0f, 1f, 1000f, 100f);
            GameObject timer = FirstScene.UI("Timer", ui.transform);
            // The timer object is the only element of the timer holder array.
            ui.timerHolder = new[] { timer };
            ui.timerText = FirstScene.Text("Time", timer.transform);
            ui.milliTimerText = FirstScene.Text("Milli", timer.transform);
            return ui;
        }

        /// <summary>
        /// Builds the anima row with AnimaSlots slots, each holding normal, rare and empty visuals,
        /// plus holders for the add and consume effects.
        /// </summary>
        private static UIAnima Anima(Transform parent)
        {
            UIAnima anima = FirstScene.UI("Anima", parent).AddComponent<UIAnima>();
            // The true argument also searches inactive parents, so this works under the HUD root
            // while it is still inactive. With no Canvas above, the call returns null and
            // .transform throws.
            anima.baseCanvas = (RectTransform)parent.GetComponentInParent<Canvas>(true).transform;
            anima.animaParticle = new AnimaUIParticle[AnimaSlots];
            for (int i = 0; i < AnimaSlots; i++)
            {
                AnimaUIParticle particle = FirstScene.UI("Slot" + i, anima.transform).AddComponent<AnimaUIParticle>();
                particle.animaVisual = FirstScene.UI("Anima", particle.transform);
                particle.rareAnimaVisual = FirstScene.UI("RareAnima", particle.transform);
                particle.disableVisual = FirstScene.UI("Empty", particle.transform);
                anima.animaParticle[i] = particle;
            }
            // The add and consume effects each have a RectTransform holder with an Image inside.
            anima.animaAddFXHolder = (RectTransform)FirstScene.UI("AddFX", anima.transform).transform;
            anima.animaAddFX = FirstScene.UI("Image", anima.animaAddFXHolder, typeof(Image)).GetComponent<Image>();
            anima.animaConsumedFXHolder = (RectTransform)FirstScene.UI("ConsumedFX", anima.transform).transform;
            anima.animaConsumedFX = FirstScene.UI("Image", anima.animaConsumedFXHolder, typeof(Image)).GetComponent<Image>();
            anima.ButtonImage = FirstScene.UI("Button", anima.transform);
            anima.dislocatedAnimaFX = FirstScene.UI("Dislocated", anima.transform);
            return anima;
        }
    }
}
