using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Runs actions later: after a delay (scaled or real time), on the next frame, after the next
/// physics step, at the end of the frame, or once a condition holds. It lives on an object of
/// its own, made the first time something is delayed and kept across scene loads.
/// </summary>
public class DelayableManager : MonoBehaviour
{
    public enum EWhen { AfterDelay, NextFrame, NextFixedStep, EndOfFrame, WhenTrue }

    public class DelayableData
    {
        public int id;
        public Action action;
        public EWhen when;
        public float remaining;
        public bool realtime;
        public Func<bool> condition;
        public int addedFrame;
        public int addedFixedStep;
        public string label;
    }

    private static DelayableManager instance;
    private static readonly List<DelayableData> pending = new List<DelayableData>();
    private static readonly List<DelayableData> buffer = new List<DelayableData>();
    private static int nextId;
    private static int fixedSteps;

    public static DelayableData AddDelayable(Action action, float delay, bool realtime = false)
    {
        return Add(EWhen.AfterDelay, action, delay, realtime, null);
    }

    public static DelayableData Add(EWhen when, Action action, float delay, bool realtime, Func<bool> condition)
    {
        if (instance == null)
        {
            GameObject holder = new GameObject(nameof(DelayableManager));
            DontDestroyOnLoad(holder);
            instance = holder.AddComponent<DelayableManager>();
        }
        DelayableData data = new DelayableData
        {
            id = ++nextId,
            action = action,
            when = when,
            remaining = delay,
            // A delay asked for while a pause has stopped time (a menu opening) counts real time,
            // or it would never end.
            realtime = realtime || PauseManager.IsTimePaused,
            condition = condition,
            addedFrame = Time.frameCount,
            addedFixedStep = fixedSteps
        };
        pending.Add(data);
        return data;
    }

    public static void EndThis(int id)
    {
        pending.RemoveAll(d => d.id == id);
    }

    private void OnDestroy()
    {
        // The delays die with the manager that runs them.
        if (instance == this)
        {
            pending.Clear();
            buffer.Clear();
        }
    }

    private void Update()
    {
        RunReady(EWhen.AfterDelay);
        RunReady(EWhen.NextFrame);
        RunReady(EWhen.WhenTrue);
    }

    private void FixedUpdate()
    {
        fixedSteps++;
        RunReady(EWhen.NextFixedStep);
    }

    private void LateUpdate()
    {
        RunReady(EWhen.EndOfFrame);
    }

    private static void RunReady(EWhen when)
    {
        buffer.Clear();
        buffer.AddRange(pending);
        foreach (DelayableData data in buffer)
        {
            if (data.when != when || !pending.Contains(data) || !IsReady(data))
                continue;
            pending.Remove(data);
            try
            {
                data.action?.Invoke();
            }
            catch (Exception e)
            {
                if (!string.IsNullOrEmpty(data.label))
                    MagicDebug.DebugLogError("Delayed action '" + data.label + "' failed.");
                MagicDebug.DebugLogException(e);
            }
        }
    }

    private static bool IsReady(DelayableData data)
    {
        switch (data.when)
        {
            case EWhen.AfterDelay:
                if (data.addedFrame == Time.frameCount)
                    return false;
                data.remaining -= data.realtime ? Time.unscaledDeltaTime : Time.deltaTime;
                return data.remaining <= 0f;
            case EWhen.NextFrame:
                return Time.frameCount > data.addedFrame;
            case EWhen.NextFixedStep:
                return fixedSteps > data.addedFixedStep;
            case EWhen.WhenTrue:
                return data.condition == null || data.condition();
            default:
                return true;
        }
    }
}
