using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Helpers
{
    public static class MagicUtility
    {
        /// <summary>
        /// Runs the action after the delay, in real time when realtime; the label names it in the
        /// log if it fails.
        /// </summary>
        public static DelayableManager.DelayableData RunAfter(Action action, float delay, bool realtime = false, string label = "")
        {
            DelayableManager.DelayableData data = DelayableManager.AddDelayable(action, delay, realtime);
            data.label = label;
            return data;
        }

        public static void CancelRunAfter(DelayableManager.DelayableData data)
        {
            if (data != null)
                DelayableManager.EndThis(data.id);
        }

        public static DelayableManager.DelayableData RunNextFrame(Action action)
        {
            return DelayableManager.Add(DelayableManager.EWhen.NextFrame, action, 0f, false, null);
        }

        public static DelayableManager.DelayableData RunAfterOneFixedFrame(Action action)
        {
            return DelayableManager.Add(DelayableManager.EWhen.NextFixedStep, action, 0f, false, null);
        }

        public static DelayableManager.DelayableData RunAtEndOfFrame(Action action)
        {
            return DelayableManager.Add(DelayableManager.EWhen.EndOfFrame, action, 0f, false, null);
        }

        /// <summary>
        /// A coroutine (for the caller to start) that waits, a frame at a time, for the condition,
        /// then runs the action.
        /// </summary>
        public static IEnumerator RunWhenTrue(Action action, Func<bool> condition)
        {
            while (!condition())
                yield return null;
            action();
        }

        /// <summary>
        /// Runs the action on the runner once the given coroutine has ended.
        /// </summary>
        public static void RunAfterCoroutine(MonoBehaviour runner, Action action, Coroutine coroutine)
        {
            runner.StartCoroutine(WaitThenRun(action, coroutine));
        }

        private static IEnumerator WaitThenRun(Action action, Coroutine coroutine)
        {
            yield return coroutine;
            action();
        }

        public static float GetEditorDeltaTime(bool unscaled)
        {
            return unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        }

        public static List<T> RemoveNull<T>(List<T> list) where T : UnityEngine.Object
        {
            list.RemoveAll(item => item == null);
            return list;
        }
    }
}
