using UnityEngine;

/// <summary>
/// Pauses the game by stopping time, and gives it back the time scale it had. Subclasses add
/// what a pause does besides, and the input rules of the menus.
/// </summary>
public class PauseManager : SingletonNoEdit<PauseManager>
{
    private static float timeScaleBeforePause = 1f;

    public static bool IsPaused { get; private set; }

    public static bool IsTimePaused => Time.timeScale == 0f;

    public static void PauseGame()
    {
        if (IsPaused)
            return;
        IsPaused = true;
        if (singleton != null)
            singleton.Pause();
        else
            StopTime();
    }

    public static void ResumeGame()
    {
        if (!IsPaused)
            return;
        IsPaused = false;
        if (singleton != null)
            singleton.Resume();
        else
            RestoreTime();
    }

    protected virtual void Pause()
    {
        StopTime();
    }

    protected virtual void Resume()
    {
        RestoreTime();
    }

    public void EnableMenuInputRule()
    {
        EnableMenuInputRule(true);
    }

    /// <summary>Switches the input between the menus' rules and the game's; the base has no input rules.</summary>
    public virtual void EnableMenuInputRule(bool enable)
    {
    }

    private static void StopTime()
    {
        timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;
    }

    private static void RestoreTime()
    {
        Time.timeScale = timeScaleBeforePause;
    }
}
