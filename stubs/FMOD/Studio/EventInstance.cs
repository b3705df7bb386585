// Stand-in for FMOD Studio: a handle on an event instance; its state, volume, parameters and position are kept and read back, nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public struct EventInstance
    {
        private sealed class State
        {
            public GUID guid;
            public string path;
            public PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
            public bool paused;
            public float volume = 1f;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
            public ATTRIBUTES_3D attributes;
            public Transform attachedTo;
            public bool released;
        }

        private State state;

        internal EventInstance(GUID guid, string path)
        {
            state = new State { guid = guid, path = path };
        }

        public bool isValid()
        {
            return state != null && !state.released;
        }

        public RESULT start()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.playback = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>No sound is made, so a fade-out ends at once.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.playback = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>The handle is invalid afterwards; a playing instance is stopped.</summary>
        public RESULT release()
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.playback = PLAYBACK_STATE.STOPPED;
            state.released = true;
            state.attachedTo = null;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = isValid() ? state.playback : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = isValid() && state.paused;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setVolume(float volume)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.volume = volume < 0f ? 0f : volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = isValid() ? state.volume : 0f;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.parameters[name] = value;
            return RESULT.OK;
        }

        /// <summary>A parameter that was never set is not found: the banks that define it are not loaded.</summary>
        public RESULT getParameterByName(string name, out float value)
        {
            return getParameterByName(name, out value, out _);
        }

        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            value = 0f;
            finalvalue = 0f;
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (!state.parameters.TryGetValue(name, out value))
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            finalvalue = value;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.attributes = attributes;
            return RESULT.OK;
        }

        /// <summary>An instance attached to a transform is where that transform is now.</summary>
        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            if (!isValid())
            {
                attributes = default;
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (state.attachedTo != null)
            {
                state.attributes = FMODUnity.RuntimeUtils.To3DAttributes(state.attachedTo.position);
            }
            attributes = state.attributes;
            return RESULT.OK;
        }

        internal void AttachTo(Transform transform)
        {
            if (isValid())
            {
                state.attachedTo = transform;
            }
        }
    }
}
