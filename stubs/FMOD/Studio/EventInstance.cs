// Stand-in for FMOD Studio: a handle on an event instance; its playback, pause, position and validity are kept, nothing is heard.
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
            // The state becomes PLAYING at once, unlike FMOD, where it reads STARTING until the
            // next system update.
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
            // Unlike FMOD, where release lets a playing instance finish and destroys it only once
            // it stops.
            state.playback = PLAYBACK_STATE.STOPPED;
            state.released = true;
            state.attachedTo = null;
            return RESULT.OK;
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

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!isValid())
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.attributes = attributes;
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
