// Stand-in for FMOD Studio: a mixer bus, known by path; its volume is kept and read back.
namespace FMOD.Studio
{
    public struct Bus
    {
        private sealed class State
        {
            public float volume = 1f;
        }

        private readonly State state;

        private Bus(State state)
        {
            this.state = state;
        }

        internal static Bus Create()
        {
            return new Bus(new State());
        }

        public bool isValid()
        {
            return state != null;
        }

        public RESULT setVolume(float volume)
        {
            if (state == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            state.volume = volume < 0f ? 0f : volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = state?.volume ?? 0f;
            return state != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }
}
