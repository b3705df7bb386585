using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public static class MagicAudio
{
    public static void PlayOneShot(FMOD.GUID eventGuid, Vector3 position)
    {
        RuntimeManager.PlayOneShot(eventGuid, position);
    }

    /// <summary>
    /// Plays the event once, not placed anywhere in the world.
    /// </summary>
    public static void SendGlobalEventOneShot(string eventPath)
    {
        if (!string.IsNullOrEmpty(eventPath))
            RuntimeManager.PlayOneShot(eventPath);
    }

    /// <summary>
    /// Starts an instance of the event that follows the target; the caller stops it.
    /// </summary>
    public static EventInstance StartEventOnTarget(FMOD.GUID eventGuid, Transform target)
    {
        EventInstance instance = RuntimeManager.CreateInstance(eventGuid);
        RuntimeManager.AttachInstanceToGameObject(instance, target);
        instance.start();
        return instance;
    }

    public static void StopEvent(EventInstance instance, STOP_MODE mode)
    {
        if (!instance.isValid())
            return;
        instance.stop(mode);
        instance.release();
    }
}
