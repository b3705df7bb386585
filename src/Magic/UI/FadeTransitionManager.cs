using System;
using System.Collections;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>
    /// Fades the screen to black (fade out) and back (fade in) on unscaled time, then calls back.
    /// A new fade stops the one running, whose callback is then not called.
    /// </summary>
    public class FadeTransitionManager : SingletonNoEdit<FadeTransitionManager>
    {
        public CanvasGroup fadeGroup;

        private Coroutine fade;

        /// <summary>
        /// Fades to black in duration seconds; a duration of 0 takes defaultDuration, or, when that
        /// is not given either, the UI's default transition time.
        /// </summary>
        public void DoFadeOut(float duration = 0f, Action callback = null, float defaultDuration = -1f)
        {
            StartFade(1f, Duration(duration, defaultDuration), callback);
        }

        /// <summary>Fades from black in duration seconds, with the same defaults as DoFadeOut.</summary>
        public void DoFadeIn(float duration = 0f, Action callback = null, float defaultDuration = -1f)
        {
            StartFade(0f, Duration(duration, defaultDuration), callback);
        }

        private static float Duration(float duration, float defaultDuration)
        {
            if (duration > 0f)
                return duration;
            return defaultDuration >= 0f ? defaultDuration : UIParams.Instance.defaultFadeDurationTransition;
        }

        private void StartFade(float alpha, float duration, Action callback)
        {
            if (fadeGroup == null)
            {
                fadeGroup = GetComponent<CanvasGroup>();
                if (fadeGroup == null)
                    fadeGroup = gameObject.AddComponent<CanvasGroup>();
            }
            if (fade != null)
            {
                StopCoroutine(fade);
                fade = null;
            }
            if (!isActiveAndEnabled)
            {
                fadeGroup.alpha = alpha;
                fadeGroup.blocksRaycasts = alpha > 0f;
                callback?.Invoke();
                return;
            }
            fade = StartCoroutine(Fade(alpha, duration, callback));
        }

        private IEnumerator Fade(float alpha, float duration, Action callback)
        {
            // Black blocks the input under it while it is up.
            fadeGroup.blocksRaycasts = true;
            float from = fadeGroup.alpha;
            for (float time = 0f; time < duration; time += Time.unscaledDeltaTime)
            {
                fadeGroup.alpha = Mathf.Lerp(from, alpha, time / duration);
                yield return null;
            }
            fadeGroup.alpha = alpha;
            fadeGroup.blocksRaycasts = alpha > 0f;
            fade = null;
            callback?.Invoke();
        }
    }
}
