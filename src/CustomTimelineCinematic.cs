using System;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// A cinematic played by its director's timeline; the UI is hidden while it plays. Started through
/// CinematicManager.StartCinematic.
/// </summary>
public class CustomTimelineCinematic : MonoBehaviour
{
    public PlayableDirector director;

    private Action onEnd;

    /// <summary>
    /// onEnd is called once, when the timeline reaches its end.
    /// </summary>
    public void Play(Action onEnd)
    {
        if (director == null)
            director = GetComponentInChildren<PlayableDirector>();

        this.onEnd = onEnd;
        HideUI();

        if (director == null || director.playableAsset == null)
        {
            Magic.Helpers.MagicDebug.DebugLogError("No timeline to play the cinematic " + name + " !", this);
            End();
            return;
        }

        director.stopped -= OnDirectorStopped;
        director.stopped += OnDirectorStopped;
        director.time = 0d;
        director.Play();
    }

    /// <summary>
    /// Stops the timeline without calling the end callback.
    /// </summary>
    public void Stop()
    {
        onEnd = null;
        if (director != null)
        {
            director.stopped -= OnDirectorStopped;
            director.Stop();
        }
    }

    /// <summary>
    /// Gives the UI back once the view has returned to the game.
    /// </summary>
    public void OnCinematicEnd()
    {
        DisplayUI();
    }

    protected virtual void HideUI()
    {
    }

    protected virtual void DisplayUI()
    {
    }

    private void OnDirectorStopped(PlayableDirector stoppedDirector)
    {
        stoppedDirector.stopped -= OnDirectorStopped;
        End();
    }

    private void End()
    {
        Action callback = onEnd;
        onEnd = null;
        callback?.Invoke();
    }
}
