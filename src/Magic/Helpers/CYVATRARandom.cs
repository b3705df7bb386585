namespace Magic.Helpers
{
    /// <summary>
    /// A random source that gives the same sequence for the same seed, so that a draw made again
    /// with the same seed repeats.
    /// </summary>
    public class CYVATRARandom
    {
        private readonly System.Random random;

        /// <summary>
        /// Unseeded, it draws from the clock like System.Random.
        /// </summary>
        public CYVATRARandom(bool seeded = false, int seed = 0)
        {
            random = seeded ? new System.Random(seed) : new System.Random();
        }

        /// <summary>
        /// The same generator on every call, so successive draws go on with the sequence.
        /// </summary>
        public System.Random GetSeededRandom()
        {
            return random;
        }

        /// <summary>
        /// Both bounds included.
        /// </summary>
        public int GetRandomInt(int min, int max)
        {
            if (max < min)
                return min;
            return (int)(min + (long)(random.NextDouble() * ((long)max - min + 1)));
        }

        public float GetRandom(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
