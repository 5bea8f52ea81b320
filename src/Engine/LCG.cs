namespace Engine
{
    /// <summary>
    /// Linear congruential generator: the same seed gives the same sequence on every platform.
    /// It keeps 64 bits and hands out the high ones, as the low bits of an LCG repeat quickly.
    /// </summary>
    public class LCG
    {
        private ulong state;

        public LCG(uint seed)
        {
            state = seed;
        }

        /// <summary>
        /// Returns a value in [0, int.MaxValue], so callers can take it modulo a count.
        /// </summary>
        public int NextInt()
        {
            state = unchecked(state * 6364136223846793005UL + 1442695040888963407UL);
            return (int)(state >> 33);
        }
    }
}
