// Stand-in for the game engine: what a playable is told about the frame being played.
namespace UnityEngine.Playables
{
    public struct FrameData
    {
        internal FrameData(float weight, float deltaTime)
        {
            this.weight = weight;
            this.deltaTime = deltaTime;
        }

        /// <summary>1 while the time is inside the playable's clip, 0 outside it.</summary>
        public float weight { get; }
        public float deltaTime { get; }
    }
}
