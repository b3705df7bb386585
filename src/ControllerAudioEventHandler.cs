using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// Plays the sounds that a controller's animations ask for, attached to the controller, and keeps
/// them so they can be paused with the controller.
/// </summary>
public class ControllerAudioEventHandler : AnimationEventHandler, IOnDestroy
{
    private readonly List<EventInstance> instances = new List<EventInstance>();

    /// <summary>Animation event: plays the FMOD event at the path, on the controller.</summary>
    public void PlaySound(string eventPath)
    {
        instances.RemoveAll(instance => !instance.isValid());
        EventInstance sound = RuntimeManager.CreateInstance(eventPath);
        RuntimeManager.AttachInstanceToGameObject(sound, controller.transform);
        sound.start();
        instances.Add(sound);
    }

    public void SetPauseToControllerInstances(bool pause)
    {
        foreach (EventInstance instance in instances)
        {
            if (instance.isValid())
            {
                instance.setPaused(pause);
            }
        }
    }

    public void OnDestroyBehavior()
    {
        foreach (EventInstance instance in instances)
        {
            if (instance.isValid())
            {
                instance.stop(STOP_MODE.ALLOWFADEOUT);
                instance.release();
            }
        }
        instances.Clear();
    }
}
