using System;
using System.Collections;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>
    /// A menu or panel that the UIModuleManager finds by its name. Shown, its canvas group is
    /// visible, interactable and blocks raycasts; hidden, none of these. The game object stays
    /// active while hidden, so a module's Update still runs and reads IsDisplay.
    /// </summary>
    public class UIModule : MagicBehavior, IPooled
    {
        /// <summary>The rect of the module as it woke, put back when a pooled module is released.</summary>
        [Serializable]
        public struct RectInfo
        {
            public Vector2 anchorMin;
            public Vector2 anchorMax;
            public Vector2 pivot;
            public Vector2 sizeDelta;
            public Vector2 anchoredPosition;
            public Vector3 localScale;
        }

        /// <summary>The name the manager knows the module by; the game object's name when empty.</summary>
        public string moduleName;
        public CanvasGroup canvasGroup;
        public float fadeDuration = 0.2f;
        /// <summary>When set, it also gets the "Appear" and "Disappear" triggers as the module shows and hides.</summary>
        public Animator fadeAnimator;
        /// <summary>Above 0, a hidden module's game object is disabled this many seconds after HideUI.</summary>
        public float destroyDisableAfterTime;

        protected RectInfo initInfo;

        private bool isDisplay;
        private Coroutine fade;

        public event Action OnHide;

        public bool IsDisplay => isDisplay;

        public string ModuleName => string.IsNullOrEmpty(moduleName) ? gameObject.name : moduleName;

        public CanvasGroup CanvasGroup
        {
            get
            {
                if (canvasGroup == null)
                {
                    canvasGroup = GetComponent<CanvasGroup>();
                    if (canvasGroup == null)
                        canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
                return canvasGroup;
            }
        }

        public new virtual void Awake()
        {
            base.Awake();
            if (transform is RectTransform rect)
            {
                initInfo = new RectInfo
                {
                    anchorMin = rect.anchorMin,
                    anchorMax = rect.anchorMax,
                    pivot = rect.pivot,
                    sizeDelta = rect.sizeDelta,
                    anchoredPosition = rect.anchoredPosition,
                    localScale = rect.localScale
                };
            }
            UIModuleManager.Register(this);
            if (!isDisplay)
                SetVisible(false);
        }

        public new virtual void Start()
        {
            base.Start();
        }

        protected new virtual void OnDestroy()
        {
            UIModuleManager.Unregister(this);
            base.OnDestroy();
        }

        /// <summary>A fade cut short by the object going inactive ends at its value.</summary>
        protected new void OnDisable()
        {
            base.OnDisable();
            if (fade != null)
            {
                CanvasGroup.alpha = isDisplay ? 1f : 0f;
                fade = null;
            }
        }

        public virtual void DisplayUI(bool instant = true)
        {
            isDisplay = true;
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);
            EnableCanvasGroup(true);
            FadeTo(1f, instant);
            if (fadeAnimator)
                fadeAnimator.SetTrigger("Appear");
        }

        /// <summary>
        /// Shows the module when state is true, hides it otherwise.
        /// </summary>
        public void DisplayUI(bool state, bool instant = true)
        {
            if (state)
                DisplayUI(instant);
            else
                HideUI(instant);
        }

        public virtual void HideUI(bool instant = true)
        {
            isDisplay = false;
            EnableCanvasGroup(false);
            FadeTo(0f, instant);
            if (fadeAnimator)
                fadeAnimator.SetTrigger("Disappear");
            if (destroyDisableAfterTime > 0f)
            {
                Magic.Helpers.MagicUtility.RunAfter(() =>
                {
                    if (this != null && !isDisplay)
                        gameObject.SetActive(false);
                }, destroyDisableAfterTime, true);
            }
            OnHide?.Invoke();
        }

        public void EnableCanvasGroup(bool enable)
        {
            CanvasGroup.interactable = enable;
            CanvasGroup.blocksRaycasts = enable;
        }

        public virtual void OnInstantiate()
        {
        }

        public virtual void OnRelease()
        {
            HideUI();
        }

        protected void SetRectFromInfo(RectInfo info)
        {
            if (transform is RectTransform rect)
            {
                rect.anchorMin = info.anchorMin;
                rect.anchorMax = info.anchorMax;
                rect.pivot = info.pivot;
                rect.sizeDelta = info.sizeDelta;
                rect.anchoredPosition = info.anchoredPosition;
                rect.localScale = info.localScale;
            }
        }

        private void SetVisible(bool visible)
        {
            EnableCanvasGroup(visible);
            CanvasGroup.alpha = visible ? 1f : 0f;
        }

        /// <summary>Fades the canvas group on unscaled time, so a paused game still fades.</summary>
        private void FadeTo(float alpha, bool instant)
        {
            if (fade != null)
            {
                StopCoroutine(fade);
                fade = null;
            }
            if (instant || fadeDuration <= 0f || !isActiveAndEnabled)
                CanvasGroup.alpha = alpha;
            else
                fade = StartCoroutine(Fade(alpha));
        }

        private IEnumerator Fade(float alpha)
        {
            float from = CanvasGroup.alpha;
            for (float time = 0f; time < fadeDuration; time += Time.unscaledDeltaTime)
            {
                CanvasGroup.alpha = Mathf.Lerp(from, alpha, time / fadeDuration);
                yield return null;
            }
            CanvasGroup.alpha = alpha;
            fade = null;
        }
    }
}
