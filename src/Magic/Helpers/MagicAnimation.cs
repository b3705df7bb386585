using System;
using System.Collections;
using UnityEngine;

namespace Magic.Helpers
{
    public static class MagicAnimation
    {
        /// <summary>
        /// Fades the group's alpha to the target over the duration on the runner (the shared
        /// coroutine handler when null). A given object is switched off once the fade to 0 ends;
        /// onEnd runs at the end.
        /// </summary>
        public static Coroutine CrossFadeAlphaCanvasGroup(MonoBehaviour runner, CanvasGroup group, float alpha, float duration,
            bool unscaledTime = false, GameObject disableAtEnd = null, Action onEnd = null)
        {
            if (runner == null)
                runner = SingletonMagic<MagicLibCoroutineHandler>.singleton;
            return runner.StartCoroutine(FadeCanvasGroup(group, alpha, duration, unscaledTime, disableAtEnd, onEnd));
        }

        private static IEnumerator FadeCanvasGroup(CanvasGroup group, float alpha, float duration, bool unscaledTime,
            GameObject disableAtEnd, Action onEnd)
        {
            float start = group.alpha;
            for (float elapsed = 0f; elapsed < duration && group != null; elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime)
            {
                group.alpha = Mathf.Lerp(start, alpha, elapsed / duration);
                yield return null;
            }
            if (group != null)
                group.alpha = alpha;
            if (disableAtEnd != null && alpha <= 0f)
                disableAtEnd.SetActive(false);
            onEnd?.Invoke();
        }

        public static Vector3 SmoothStep(Vector3 from, Vector3 to, float t)
        {
            return new Vector3(Mathf.SmoothStep(from.x, to.x, t), Mathf.SmoothStep(from.y, to.y, t), Mathf.SmoothStep(from.z, to.z, t));
        }

        /// <summary>
        /// A coroutine that moves a float parameter of the material from one value to another over
        /// the duration.
        /// </summary>
        public static IEnumerator FadeMatParam(Material material, float from, float to, float duration, int propertyId)
        {
            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                material.SetFloat(propertyId, Mathf.Lerp(from, to, elapsed / duration));
                yield return null;
            }
            material.SetFloat(propertyId, to);
        }
    }
}
