using System;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// An action that starts, then works every frame until the handle that Launch returns is ended
/// (DelayableManager.EndThis), when it stops.
/// </summary>
public abstract class UpdatableGameAction : GameAction
{
    /// <summary>
    /// Run alone, the action works until its caller is destroyed.
    /// </summary>
    public override void Action(MonoBehaviour actionCaller)
    {
        DelayableManager.DelayableData run = null;
        run = Launch(actionCaller, () =>
        {
            if (!actionCaller && run != null)
            {
                DelayableManager.EndThis(run.id);
            }
        });
    }

    public DelayableManager.DelayableData Launch(MonoBehaviour actionCaller)
    {
        return Launch(actionCaller, null);
    }

    private DelayableManager.DelayableData Launch(MonoBehaviour actionCaller, Action afterUpdate)
    {
        object param = GetParam(actionCaller);
        object state = StartAction(param);
        int lastUpdateFrame = -1;
        DelayableManager.DelayableData run = DelayableManager.Add(DelayableManager.EWhen.WhenTrue, null, 0f, false, () =>
        {
            lastUpdateFrame = Time.frameCount;
            try
            {
                UpdateAction(param, state);
                afterUpdate?.Invoke();
            }
            catch (Exception e)
            {
                MagicDebug.DebugLogException(e);
            }
            return false;
        });
        // The update runs first in each frame's pass, so a pass in which it did not run means that
        // the run was ended: the action then stops.
        DelayableManager.Add(DelayableManager.EWhen.WhenTrue, () => StopAction(param, state), 0f, false, () => lastUpdateFrame != Time.frameCount);
        return run;
    }

    /// <summary>
    /// What the action works on for this caller: the caller itself unless overridden.
    /// </summary>
    public virtual object GetParam(MonoBehaviour actionCaller)
    {
        return actionCaller;
    }

    /// <summary>
    /// Returns the state of this run, handed back to UpdateAction and StopAction.
    /// </summary>
    protected abstract object StartAction(object param);

    protected abstract void UpdateAction(object param, object state);

    protected abstract void StopAction(object param, object state);
}
