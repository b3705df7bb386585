// Stand-in for the game engine: a coroutine wait of some seconds of unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float endTime = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (endTime < 0f)
                {
                    endTime = Time.realtimeSinceStartup + waitTime;
                }
                // Unity compares without the 1e-6 slack added here.
                bool waiting = Time.realtimeSinceStartup + 1e-6f < endTime;
                if (!waiting)
                {
                    endTime = -1f;
                }
                return waiting;
            }
        }
    }
}
