// Stand-in for the game engine: what an animator layer plays now, read back from the animator.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string name;

        public AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        /// <summary>True for the state's name, or a path ending in it ("Layer.State").</summary>
        public bool IsName(string name)
        {
            return this.name != null && (name == this.name || name.EndsWith("." + this.name));
        }
    }
}
