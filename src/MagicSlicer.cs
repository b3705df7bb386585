using System;
using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// Spreads loading work over frames: work waits until the resource loader is up.
/// </summary>
public static class MagicSlicer
{
    /// <summary>
    /// Yielded by a sliced coroutine to give the rest of the frame back and go on at the next one.
    /// </summary>
    public static readonly object ReturnInstant = null;

    public static void ExecuteWhenReady(Action action)
    {
        if (IsReady())
            action();
        else
            DelayableManager.Add(DelayableManager.EWhen.WhenTrue, action, 0f, false, IsReady);
    }

    private static bool IsReady()
    {
        return ResourceLoader.singleton != null;
    }
}
