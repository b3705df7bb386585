using System.Collections;
using UnityEngine;

namespace Magic.UI
{
    /// <summary>The screen shown while scenes load; it fades in and out on unscaled time.</summary>
    public class LoadingScreen : SingletonNoEdit<LoadingScreen>
    {
        public CanvasGroup canvasGroup;
        public float defaultFadeTime = 0.3f;
        public float defaultFadeoutTime = 0.5f;

        /// <summary>While set, Hide does not fade out but takes the screen away at once.</summary>
        public bool overrideDefaultFadeoutTime;

        private Coroutine fade;

        public bool IsShown { get; private set; }

        /// <summary>Shows the screen, fading in for fadeTime seconds; a negative time takes defaultFadeTime.</summary>
        public void Show(float fadeTime = -1f)
        {
            IsShown = true;
            FadeTo(1f, fadeTime < 0f ? defaultFadeTime : fadeTime);
        }

        /// <summary>Hides the screen, fading out for fadeTime seconds; a negative time takes defaultFadeoutTime.</summary>
        public void Hide(float fadeTime = -1f)
        {
            IsShown = false;
            if (overrideDefaultFadeoutTime)
                fadeTime = 0f;
            FadeTo(0f, fadeTime < 0f ? defaultFadeoutTime : fadeTime);
        }

        private void FadeTo(float alpha, float duration)
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            if (fade != null)
            {
                StopCoroutine(fade);
                fade = null;
            }
            canvasGroup.blocksRaycasts = alpha > 0f;
            if (duration <= 0f || !isActiveAndEnabled)
                canvasGroup.alpha = alpha;
            else
                fade = StartCoroutine(Fade(alpha, duration));
        }

        private IEnumerator Fade(float alpha, float duration)
        {
            float from = canvasGroup.alpha;
            for (float time = 0f; time < duration; time += Time.unscaledDeltaTime)
            {
                canvasGroup.alpha = Mathf.Lerp(from, alpha, time / duration);
                yield return null;
            }
            canvasGroup.alpha = alpha;
            fade = null;
        }
    }
}
