// Stand-in for the game engine: a video player that plays its clip for the clip's length in unscaled time; nothing is shown.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        private VideoClip currentClip;
        private double pausedAt;
        private float startedAt;
        private bool running;

        public RenderTexture targetTexture { get; set; }

        /// <summary>Setting another clip stops the one playing.</summary>
        public VideoClip clip
        {
            get => currentClip;
            set
            {
                if (value != currentClip)
                {
                    Stop();
                }
                currentClip = value;
            }
        }

        public double length => currentClip != null ? currentClip.length : 0d;

        public double time
        {
            get
            {
                double played = running ? pausedAt + (Time.unscaledTime - startedAt) : pausedAt;
                return played < length ? played : length;
            }
        }

        /// <summary>True from Play until Pause, Stop or the end of the clip.</summary>
        public bool isPlaying => running && time < length;

        public void Play()
        {
            if (!running)
            {
                if (pausedAt >= length)
                {
                    pausedAt = 0d;
                }
                startedAt = Time.unscaledTime;
                running = true;
            }
        }

        public void Pause()
        {
            pausedAt = time;
            running = false;
        }

        public void Stop()
        {
            pausedAt = 0d;
            running = false;
        }
    }
}
